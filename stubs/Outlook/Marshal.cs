// Stand-in for the COM release that DateLens calls on Outlook's objects: the objects of this Outlook
// stand-in are plain .NET objects, on which Mono's Marshal.ReleaseComObject throws. Declared in the
// program's namespace, it takes the place of System.Runtime.InteropServices.Marshal there and hands
// real COM objects on to it.
namespace DateLensApp
{
	public static class Marshal
	{
		public static int ReleaseComObject(object o)
		{
			return System.Runtime.InteropServices.Marshal.IsComObject(o) ? System.Runtime.InteropServices.Marshal.ReleaseComObject(o) : 0;
		}
	}
}
