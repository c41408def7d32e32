// Stand-in for Microsoft.Ink (the Tablet PC pen SDK), which cannot be had here: the ink data model
// (Ink, Strokes, Stroke, DrawingAttributes, ExtendedProperties) with only the members DateLens calls.
// Points are in ink space, HIMETRIC units (0.01 mm: 2540 units per inch, so 26.46 per pixel at 96 dpi).
// Save writes this stand-in's own binary format (not ISF); Load reads it back.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Microsoft.Ink
{
	/// <summary>
	/// A set of strokes with extended properties.
	/// </summary>
	public class Ink
	{
		private Strokes strokes = new Strokes();
		private ExtendedProperties extendedProperties = new ExtendedProperties();

		/// <summary>
		/// Gets the strokes of this ink.
		/// </summary>
		public Strokes Strokes
		{
			get { return strokes; }
		}

		/// <summary>
		/// Gets the application-defined properties stored with this ink.
		/// </summary>
		public ExtendedProperties ExtendedProperties
		{
			get { return extendedProperties; }
		}

		/// <summary>
		/// Returns a deep copy of the strokes and the extended properties.
		/// </summary>
		public Ink Clone()
		{
			Ink copy = new Ink();
			copy.Load(Save());
			return copy;
		}

		/// <summary>
		/// Returns the rectangle in ink space that holds every point of every stroke.
		/// </summary>
		public Rectangle GetBoundingBox()
		{
			// Only the points count here, each as a 1-by-1 cell, and empty ink gives
			// Rectangle.Empty. Microsoft.Ink's default bounding box also takes in the pen width.
			Rectangle box = Rectangle.Empty;
			foreach (Stroke stroke in strokes.List)
			{
				foreach (Point p in stroke.Points)
				{
					Rectangle r = new Rectangle(p.X, p.Y, 1, 1);
					box = box.IsEmpty ? r : Rectangle.Union(box, r);
				}
			}
			return box;
		}

		/// <summary>
		/// Writes the strokes (points and drawing attributes) and the extended properties to bytes.
		/// </summary>
		public byte[] Save()
		{
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);
			writer.Write(strokes.Count);
			foreach (Stroke stroke in strokes.List)
			{
				writer.Write(stroke.DrawingAttributes.Width);
				writer.Write(stroke.DrawingAttributes.FitToCurve);
				writer.Write(stroke.DrawingAttributes.AntiAliased);
				writer.Write(stroke.Points.Length);
				foreach (Point p in stroke.Points)
				{
					writer.Write(p.X);
					writer.Write(p.Y);
				}
			}
			writer.Write(extendedProperties.Table.Count);
			foreach (KeyValuePair<Guid, ExtendedProperty> pair in extendedProperties.Table)
			{
				writer.Write(pair.Key.ToByteArray());
				writer.Flush();
				new BinaryFormatter().Serialize(stream, pair.Value.Data);
			}
			writer.Flush();
			return stream.ToArray();
		}

		/// <summary>
		/// Adds the strokes and extended properties that <see cref="Save"/> wrote.
		/// </summary>
		public void Load(byte[] data)
		{
			// Strokes are appended to whatever this ink already holds. Microsoft.Ink's Load
			// accepts only a new, empty Ink and throws otherwise.
			MemoryStream stream = new MemoryStream(data);
			BinaryReader reader = new BinaryReader(stream);
			for (int count = reader.ReadInt32(); count > 0; count--)
			{
				DrawingAttributes attributes = new DrawingAttributes();
				attributes.Width = reader.ReadSingle();
				attributes.FitToCurve = reader.ReadBoolean();
				attributes.AntiAliased = reader.ReadBoolean();
				Point[] points = new Point[reader.ReadInt32()];
				for (int i = 0; i < points.Length; i++)
				{
					points[i] = new Point(reader.ReadInt32(), reader.ReadInt32());
				}
				strokes.List.Add(new Stroke(points, attributes));
			}
			for (int count = reader.ReadInt32(); count > 0; count--)
			{
				Guid id = new Guid(reader.ReadBytes(16));
				extendedProperties.Add(id, new BinaryFormatter().Deserialize(stream));
			}
		}
	}

	/// <summary>
	/// The strokes of an ink.
	/// </summary>
	public class Strokes
	{
		internal List<Stroke> List = new List<Stroke>();

		/// <summary>
		/// Gets the number of strokes.
		/// </summary>
		public int Count
		{
			get { return List.Count; }
		}

		/// <summary>
		/// Gets the stroke at a zero-based index.
		/// </summary>
		public Stroke this[int index]
		{
			get { return List[index]; }
		}

		/// <summary>
		/// Gives every stroke a copy of the given drawing attributes.
		/// </summary>
		public void ModifyDrawingAttributes(DrawingAttributes attributes)
		{
			foreach (Stroke stroke in List)
			{
				stroke.DrawingAttributes = attributes.Clone();
			}
		}
	}

	/// <summary>
	/// One pen-down to pen-up trace: points in ink space and the attributes it is drawn with.
	/// </summary>
	public class Stroke
	{
		internal Point[] Points;
		internal DrawingAttributes DrawingAttributes;

		internal Stroke(Point[] points, DrawingAttributes attributes)
		{
			Points = points;
			DrawingAttributes = attributes;
		}

		/// <summary>
		/// Returns a copy of the stroke's points in ink space.
		/// </summary>
		public Point[] GetPoints()
		{
			return (Point[])Points.Clone();
		}
	}

	/// <summary>
	/// How a stroke is drawn.
	/// </summary>
	public class DrawingAttributes
	{
		/// <summary>
		/// Pen width in ink space units (53 is about 2 pixels).
		/// </summary>
		public float Width = 53;

		/// <summary>
		/// Whether the stroke is drawn as a smooth curve through its points.
		/// </summary>
		public bool FitToCurve;

		/// <summary>
		/// Whether the stroke is drawn anti-aliased.
		/// </summary>
		public bool AntiAliased = true;

		internal DrawingAttributes Clone()
		{
			return (DrawingAttributes)MemberwiseClone();
		}
	}

	/// <summary>
	/// Application-defined properties of an ink, by Guid.
	/// </summary>
	public class ExtendedProperties
	{
		internal Dictionary<Guid, ExtendedProperty> Table = new Dictionary<Guid, ExtendedProperty>();

		/// <summary>
		/// Tells whether a property with the given id exists.
		/// </summary>
		public bool DoesPropertyExist(Guid id)
		{
			return Table.ContainsKey(id);
		}

		/// <summary>
		/// Adds a property, or replaces the data of an existing one.
		/// </summary>
		public ExtendedProperty Add(Guid id, object data)
		{
			ExtendedProperty property = new ExtendedProperty();
			property.Data = data;
			Table[id] = property;
			return property;
		}

		/// <summary>
		/// Gets the property with the given id.
		/// </summary>
		public ExtendedProperty this[Guid id]
		{
			get { return Table[id]; }
		}
	}

	/// <summary>
	/// One application-defined property; its data must be serializable to survive Save.
	/// </summary>
	public class ExtendedProperty
	{
		/// <summary>
		/// Gets or sets the property's value.
		/// </summary>
		public object Data;
	}
}
