/*
 * Declares COM interop types through which managed code reaches the COM objects of the Redemption
 * type library. Interfaces carry the interface GUIDs and dispatch IDs, and the coclasses carry
 * class GUIDs so that `new` creates the COM object. Each extern method has no managed body: the
 * runtime forwards the call to the COM object through the interface the method implements.
 * Declaration order inside each interface sets its vtable slots, so members must not be reordered,
 * inserted or removed without matching the type library.
 */
namespace Redemption
{
    using System;
    using System.Collections;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    #region Interfaces

    /// <summary>
    /// The GUID is the interface ID the runtime requests when a COM object is cast to this type; a
    /// wrong GUID makes the cast throw InvalidCastException.
    /// </summary>
    [ComImport()]
    [GuidAttribute("F71D2854-2609-4A63-B4BF-BF2BA61A61CF")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    public interface _IBaseItem
    {
        /// <summary>
        /// GUID is passed as a BSTR and ID as a VARIANT, so ID can hold any COM-compatible value.
        /// The int result is returned unchanged from the COM call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12245933)]
        int GetIDsFromNames([In(), MarshalAs(UnmanagedType.BStr)] string GUID, [In(), MarshalAs(UnmanagedType.Struct)] object ID);
    }

    /// <summary>
    /// Dual interface: calls go through the vtable in declaration order, and the dispatch IDs serve
    /// late-bound callers.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    [Guid("6CCD925E-E833-4BE3-A62E-D3C8838C5D6D")]
    [ComImport()]
    public interface _IMAPITable
    {
        /// <summary>
        /// GoToFirst, GoToLast and GoTo take no result; they only set the position that GetRow and
        /// GetRows then read from.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        void GoToFirst();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        void GoToLast();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(6)]
        void GoTo([In()] int Index);

        /// <summary>
        /// The row comes back as a VARIANT, so callers receive a boxed object whose runtime type
        /// depends on the COM object's answer.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(7)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetRow();

        /// <summary>
        /// Count is a plain 32-bit int passed by value; the result is again a VARIANT unpacked to
        /// object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(8)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetRows([In()] int Count);
    }

    /// <summary>
    /// FHidden only marks the interface as hidden in the type library metadata; managed callers can
    /// still use it.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FHidden)]
    [GuidAttribute("DBCAD616-BFD4-4C72-8D87-C5926921D378")]
    [ComImport()]
    public interface _ISafeItem : _IBaseItem
    {
        /// <summary>
        /// Redeclared with `new` because a derived COM interface's vtable does not pick up members
        /// inherited from a managed base interface; this slot must stay first and keep the same
        /// dispatch ID as in _IBaseItem.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12245933)]
        new int GetIDsFromNames([In(), MarshalAs(UnmanagedType.BStr)] string GUID, [In(), MarshalAs(UnmanagedType.Struct)] object ID);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(61557)]
        void Send();

        /// <summary>
        /// The default Type of 3 is compiled into each C# call site that omits the argument, so
        /// changing it here affects only code recompiled afterwards.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12245936)]
        void Import([In(), MarshalAs(UnmanagedType.BStr)] string Path, [In()] int Type = 3);

        /// <summary>
        /// Type is Optional with no default value; when a C# caller omits it, the compiler passes
        /// Type.Missing, which marshals as a "parameter not found" VARIANT and leaves the choice to
        /// the COM side.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(61521)]
        void SaveAs([In(), MarshalAs(UnmanagedType.BStr)] string Path, [In(), Optional(), MarshalAs(UnmanagedType.Struct)] object Type);

        /// <summary>
        /// Item is marshaled as a VARIANT, so any COM object or value can be passed; its type is
        /// checked only on the COM side.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12245938)]
        void CopyTo([In(), MarshalAs(UnmanagedType.Struct)] object Item);
    }

    #endregion Interfaces

    #region CoClasses

    /// <summary>
    /// With ComImport and a class GUID, `new _BaseItemClass()` makes the runtime create the COM
    /// object by that class ID. ClassInterface None stops the runtime from generating an extra
    /// class interface.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [Guid("81BDE41B-2202-4695-9B39-5ADC50ACF195")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComImport()]
    public class _BaseItemClass : _IBaseItem, _BaseItem
    {
        /// <summary>
        /// The dispatch ID and signature must match the interface member exactly, or the call is
        /// routed to the wrong slot or fails to marshal.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12245933)]
        public virtual extern int GetIDsFromNames([In(), MarshalAs(UnmanagedType.BStr)] string GUID, [In(), MarshalAs(UnmanagedType.Struct)] object ID);
    }

    /// <summary>
    /// This coclass is not flagged FCanCreate in its type library attributes; it is marked hidden.
    /// </summary>
    [GuidAttribute("48E02FAA-1994-4FE1-AEB8-CE4BBB6AF8EC")]
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ComImport()]
    public class _SafeItemClass : _ISafeItem, _SafeItem
    {
        /// <summary>
        /// The five members of this class mirror _ISafeItem in the same order and with the same
        /// dispatch IDs, so each call maps onto that interface.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12245933)]
        public virtual extern int GetIDsFromNames([In(), MarshalAs(UnmanagedType.BStr)] string GUID, [In(), MarshalAs(UnmanagedType.Struct)] object ID);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(61557)]
        public virtual extern void Send();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12245936)]
        public virtual extern void Import([In(), MarshalAs(UnmanagedType.BStr)] string Path, [In()] int Type = 3);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(61521)]
        public virtual extern void SaveAs([In(), MarshalAs(UnmanagedType.BStr)] string Path, [In(), Optional(), MarshalAs(UnmanagedType.Struct)] object Type);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12245938)]
        public virtual extern void CopyTo([In(), MarshalAs(UnmanagedType.Struct)] object Item);
    }

    /// <summary>
    /// Creatable coclass; `new SafeMailItemClass()` creates the COM object identified by this class
    /// GUID.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("741BEEFD-AEC0-4AFF-84AF-4F61D15F5526")]
    [ComImport()]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class SafeMailItemClass : ISafeMailItem, SafeMailItem
    {
        /// <summary>
        /// The members below repeat the _ISafeItem signatures and dispatch IDs. The same
        /// five-member block appears in each item coclass here, and every copy must be kept in step
        /// with the interface.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12245933)]
        public virtual extern int GetIDsFromNames([In(), MarshalAs(UnmanagedType.BStr)] string GUID, [In(), MarshalAs(UnmanagedType.Struct)] object ID);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(61557)]
        public virtual extern void Send();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12245936)]
        public virtual extern void Import([In(), MarshalAs(UnmanagedType.BStr)] string Path, [In()] int Type = 3);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(61521)]
        public virtual extern void SaveAs([In(), MarshalAs(UnmanagedType.BStr)] string Path, [In(), Optional(), MarshalAs(UnmanagedType.Struct)] object Type);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12245938)]
        public virtual extern void CopyTo([In(), MarshalAs(UnmanagedType.Struct)] object Item);
    }

    /// <summary>
    /// Creatable coclass with the same five members as the mail item class, under its own class
    /// GUID.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("FA2CBAFB-F7B1-4F41-9B7A-73329A6C1CB7")]
    [ComImport()]
    public class SafeMeetingItemClass : ISafeMeetingItem, SafeMeetingItem
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12245933)]
        public virtual extern int GetIDsFromNames([In(), MarshalAs(UnmanagedType.BStr)] string GUID, [In(), MarshalAs(UnmanagedType.Struct)] object ID);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(61557)]
        public virtual extern void Send();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12245936)]
        public virtual extern void Import([In(), MarshalAs(UnmanagedType.BStr)] string Path, [In()] int Type = 3);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(61521)]
        public virtual extern void SaveAs([In(), MarshalAs(UnmanagedType.BStr)] string Path, [In(), Optional(), MarshalAs(UnmanagedType.Struct)] object Type);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12245938)]
        public virtual extern void CopyTo([In(), MarshalAs(UnmanagedType.Struct)] object Item);
    }

    /// <summary>
    /// Creatable coclass with the same five members, under its own class GUID.
    /// </summary>
    [ComImport()]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("11E2BC0C-5D4F-4E0C-B438-501FFE05A382")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class SafePostItemClass : ISafePostItem, SafePostItem
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12245933)]
        public virtual extern int GetIDsFromNames([In(), MarshalAs(UnmanagedType.BStr)] string GUID, [In(), MarshalAs(UnmanagedType.Struct)] object ID);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(61557)]
        public virtual extern void Send();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12245936)]
        public virtual extern void Import([In(), MarshalAs(UnmanagedType.BStr)] string Path, [In()] int Type = 3);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(61521)]
        public virtual extern void SaveAs([In(), MarshalAs(UnmanagedType.BStr)] string Path, [In(), Optional(), MarshalAs(UnmanagedType.Struct)] object Type);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12245938)]
        public virtual extern void CopyTo([In(), MarshalAs(UnmanagedType.Struct)] object Item);
    }

    /// <summary>
    /// No TypeLibType attribute is applied here, unlike the creatable item coclasses.
    /// </summary>
    [Guid("D79392C4-324D-47CF-8400-C6B654283119")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComImport()]
    public class SafeRecipientClass : ISafeRecipient, SafeRecipient
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(110)]
        public virtual extern void Delete();

        /// <summary>
        /// ShowDialog defaults to false at the call site. The bool result crosses the COM boundary
        /// as VARIANT_BOOL.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(113)]
        public virtual extern bool Resolve([In()] bool ShowDialog = false);

        /// <summary>
        /// Start is marshaled as a COM DATE and MinPerChar as a plain int. CompleteFormat is
        /// optional and arrives as Type.Missing when a C# caller omits it; the result is a BSTR
        /// turned into a managed string.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string FreeBusy([In()] DateTime Start, [In()] int MinPerChar, [In(), Optional(), MarshalAs(UnmanagedType.Struct)] object CompleteFormat);
    }

    /// <summary>
    /// Implements IEnumerable so that foreach over a recipients collection works through
    /// GetEnumerator below.
    /// </summary>
    [Guid("094E97DD-AD9E-48E5-A01B-2B05B150CD64")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComImport()]
    public class SafeRecipientsClass : ISafeRecipients, SafeRecipients, IEnumerable
    {
        /// <summary>
        /// Name goes to COM as a BSTR. The new recipient comes back as a COM interface pointer
        /// wrapped in a runtime callable wrapper.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(111)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern SafeRecipient Add([In(), MarshalAs(UnmanagedType.BStr)] string Name);

        /// <summary>
        /// Index is passed unchanged; which range of values is valid is decided only by the COM
        /// object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(81)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern SafeRecipient Item([In()] int Index);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(84)]
        public virtual extern void Remove([In()] int Index);

        /// <summary>
        /// Returns the COM object's VARIANT_BOOL result converted to a managed bool.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(126)]
        public virtual extern bool ResolveAll();

        /// <summary>
        /// Dispatch ID -4 is the standard COM enumerator member. The custom marshaler wraps the
        /// returned IEnumVARIANT as a managed IEnumerator, which is what makes foreach work;
        /// removing it breaks enumeration.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(-4)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public virtual extern IEnumerator GetEnumerator();
    }

    /// <summary>
    /// Creatable coclass that repeats the same five item members under its own class GUID.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [Guid("7A41359E-0407-470F-B3F7-7C6A0F7C449A")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComImport()]
    public class SafeTaskItemClass : ISafeTaskItem, SafeTaskItem
    {
        /// <summary>
        /// Same signature and dispatch ID as the matching _ISafeItem member; keep all the copies
        /// identical.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12245933)]
        public virtual extern int GetIDsFromNames([In(), MarshalAs(UnmanagedType.BStr)] string GUID, [In(), MarshalAs(UnmanagedType.Struct)] object ID);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(61557)]
        public virtual extern void Send();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12245936)]
        public virtual extern void Import([In(), MarshalAs(UnmanagedType.BStr)] string Path, [In()] int Type = 3);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(61521)]
        public virtual extern void SaveAs([In(), MarshalAs(UnmanagedType.BStr)] string Path, [In(), Optional(), MarshalAs(UnmanagedType.Struct)] object Type);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12245938)]
        public virtual extern void CopyTo([In(), MarshalAs(UnmanagedType.Struct)] object Item);
    }

    #endregion CoClasses
}
