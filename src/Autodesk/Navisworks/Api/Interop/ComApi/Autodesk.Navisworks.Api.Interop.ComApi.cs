/*
 * Declares the COM interfaces and enums that managed code uses to reach a Navisworks model's
 * state, object paths, properties and geometry through COM interop. Each interface pairs a fixed
 * GUID with DispIds, so a cast to it runs a QueryInterface on the underlying object, and a method
 * call goes to the matching COM member. The signatures chain together: InwOpState3 hands out
 * InwGUIPropertyNode objects for an InwOaPath, and InwGUIPropertyNode2.SetUserDefined takes an
 * InwOaPropertyVec whose Properties collection takes new items through Add. A path's Fragments
 * collection enumerates fragments, and GenerateSimplePrimitives streams their geometry into a
 * caller-supplied InwSimplePrimitivesCB.
 */
namespace Autodesk.Navisworks.Api.Interop.ComApi {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// TypeIdentifier makes the runtime treat this interface as equivalent to any other interface
    /// declared with the same GUID, so objects typed by another assembly's copy still cast to it.
    /// </summary>
    [ComImport()]
    [Guid("27C88BFB-387A-4BE0-B71D-1EA1056CC281")]
    [TypeIdentifier()]
    public interface InwGUIPropertyNode2 : Autodesk.Navisworks.Api.Interop.ComApi.InwGUIPropertyNode, Autodesk.Navisworks.Api.Interop.ComApi.InwBase {
        
        /// <summary>
        /// The COM object returned by GetGUIPropertyNode is cast to this interface to reach
        /// SetUserDefined. If that object does not implement this GUID, the cast throws
        /// InvalidCastException.
        /// </summary>
        [DispId(1610874881)]
        void SetUserDefined([In] int ndx, [In] [MarshalAs(UnmanagedType.BStr)] string user_name, [In] [MarshalAs(UnmanagedType.BStr)] string internal_name, [In] [MarshalAs(UnmanagedType.Interface)] InwOaPropertyVec props);
    }
    
    [ComImport()]
    [Guid("91E7D369-A6FC-40FF-A78B-4783B679443F")]
    [TypeIdentifier()]
    public interface InwLTransform3f3 : Autodesk.Navisworks.Api.Interop.ComApi.InwLTransform3f2, Autodesk.Navisworks.Api.Interop.ComApi.InwLTransform3f, Autodesk.Navisworks.Api.Interop.ComApi.InwBase {
        
        /// <summary>
        /// The getter returns a VARIANT unpacked into a plain object, so callers must check its
        /// runtime type before they read elements from it.
        /// </summary>
        object Matrix {
            [DispId(1610809344)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
        }
    }
    
    /// <summary>
    /// DefaultMember("Item") names Item as the default member for late-bound callers, but no Item
    /// is declared here.
    /// </summary>
    [ComImport()]
    [Guid("96E07B9D-5FDF-11D5-A06E-00B0D011BBC8")]
    [DefaultMember("Item")]
    [TypeIdentifier()]
    public interface InwNodeFragsColl : Autodesk.Navisworks.Api.Interop.ComApi.InwCollBase, IEnumerable {
        
        /// <summary>
        /// DispId -4 is the standard COM new-enum member. The named custom marshaler wraps the
        /// returned IEnumVARIANT as a .NET IEnumerator, so foreach works and each item arrives as
        /// object to be cast. The marshaler is found by its assembly-qualified name when the call
        /// runs, and `new` hides the IEnumerable method so this one is used.
        /// </summary>
        [DispId(-4)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
    }
    
    [ComImport()]
    [Guid("38B36FDE-86B8-4A12-B379-602684ABC010")]
    [TypeIdentifier()]
    public interface InwOaFragment3 : Autodesk.Navisworks.Api.Interop.ComApi.InwOaFragment2, Autodesk.Navisworks.Api.Interop.ComApi.InwOaFragment, Autodesk.Navisworks.Api.Interop.ComApi.InwBase {
        
        /// <summary>
        /// Read-only: the path is exposed through its getter only.
        /// </summary>
        InwOaPath path {
            [DispId(1610809344)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// Returns the fragment's local-to-world transform as the base InwLTransform3f; cast it to
        /// InwLTransform3f3 to read Matrix.
        /// </summary>
        [DispId(1610809347)]
        [return: MarshalAs(UnmanagedType.Interface)]
        InwLTransform3f GetLocalToWorldMatrix();
        
        /// <summary>
        /// Bits is a bitwise OR of nwEVertexProperty flags, for example eNORMAL | eCOLOR = 3. The
        /// primitives are delivered by calls into the cb object, which the caller implements.
        /// </summary>
        [DispId(1610940416)]
        void GenerateSimplePrimitives([In] nwEVertexProperty bits, [In] [MarshalAs(UnmanagedType.Interface)] InwSimplePrimitivesCB cb);
        
        /// <summary>
        /// Uses the same flag enum as the bits argument of GenerateSimplePrimitives, so the two can
        /// be compared bit by bit.
        /// </summary>
        nwEVertexProperty VertexProps {
            [DispId(1610940418)]
            get;
        }
    }
    
    [ComImport()]
    [Guid("7CA0D669-EAFF-11D4-A066-00B0D011BBC8")]
    [TypeIdentifier()]
    public interface InwOaPath : Autodesk.Navisworks.Api.Interop.ComApi.InwBase {
        
        /// <summary>
        /// Both accessors share one DispId because COM exposes a property's get and set under a
        /// single dispatch id. The value travels as a VARIANT, so its element type is checked only
        /// at run time.
        /// </summary>
        object ArrayData {
            [DispId(1610809344)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [DispId(1610809344)]
            [param: In]
            [param: MarshalAs(UnmanagedType.Struct)]
            set;
        }
        
        /// <summary>
        /// Each call returns a collection that can be enumerated for the fragments of this path.
        /// </summary>
        [DispId(1610809349)]
        [return: MarshalAs(UnmanagedType.Interface)]
        InwNodeFragsColl Fragments();
    }
    
    [ComImport()]
    [Guid("8814BDBD-487E-11D5-A06C-00B0D011BBC8")]
    [TypeIdentifier()]
    public interface InwOaProperty : Autodesk.Navisworks.Api.Interop.ComApi.InwBase {
        
        /// <summary>
        /// Value is marshaled as a VARIANT, so any type that converts to one can be assigned, and
        /// reads come back boxed as object.
        /// </summary>
        object value {
            [DispId(1610809344)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [DispId(1610809344)]
            [param: In]
            [param: MarshalAs(UnmanagedType.Struct)]
            set;
        }
        
        /// <summary>
        /// Name and UserName are separate BSTR properties, matching the internal_name and user_name
        /// arguments of SetUserDefined.
        /// </summary>
        string name {
            [DispId(1610809346)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(1610809346)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        
        string UserName {
            [DispId(1610809348)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(1610809348)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
    }
    
    [ComImport()]
    [Guid("8814BDBE-487E-11D5-A06C-00B0D011BBC8")]
    [DefaultMember("Item")]
    [TypeIdentifier()]
    public interface InwOaPropertyColl : Autodesk.Navisworks.Api.Interop.ComApi.InwCollBase, IEnumerable {
        
        /// <summary>
        /// The argument is marshaled as IUnknown, so the object passed must be a COM object or
        /// exposed to COM through a wrapper.
        /// </summary>
        [DispId(1610743818)]
        void Add([In] [MarshalAs(UnmanagedType.IUnknown)] object p_newVal);
    }
    
    [ComImport()]
    [Guid("F582B9F1-E56B-4CFF-912C-1A0461811A65")]
    [TypeIdentifier()]
    public interface InwOaPropertyVec : Autodesk.Navisworks.Api.Interop.ComApi.InwBase {
        
        /// <summary>
        /// Returns the collection that receives the new properties through its Add method.
        /// </summary>
        [DispId(1610809344)]
        [return: MarshalAs(UnmanagedType.Interface)]
        InwOaPropertyColl Properties();
    }
    
    [ComImport()]
    [Guid("86100065-DF07-4DCF-94FF-862EB7B007E6")]
    [TypeIdentifier()]
    public interface InwOpState3 : Autodesk.Navisworks.Api.Interop.ComApi.InwOpState2, Autodesk.Navisworks.Api.Interop.ComApi.InwOpState, Autodesk.Navisworks.Api.Interop.ComApi.InwBase {
        
        /// <summary>
        /// Returns a VARIANT as object, and the caller casts it to the interface it expects for
        /// eType. The two reserved arguments are marked Optional, so callers may leave them out.
        /// </summary>
        [DispId(1610809359)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object ObjectFactory([In] nwEObjectType eType, [In] [Optional] [MarshalAs(UnmanagedType.Struct)] object ovReserved1, [In] [Optional] [MarshalAs(UnmanagedType.Struct)] object ovReserved2);
        
        /// <summary>
        /// The returned node is typed as InwGUIPropertyNode. Casting it to InwGUIPropertyNode2
        /// gives SetUserDefined.
        /// </summary>
        [DispId(1610940433)]
        [return: MarshalAs(UnmanagedType.Interface)]
        InwGUIPropertyNode GetGUIPropertyNode([In] [MarshalAs(UnmanagedType.Interface)] InwOaPath p_path, [In] bool b_show_internal);
    }
    
    /// <summary>
    /// Has no base interface and no methods that return values. It is passed in as cb, so the
    /// caller implements it and receives each primitive as a call with its vertices.
    /// </summary>
    [ComImport()]
    [Guid("1F4067D7-48FB-4759-BB8E-3E4A281FC841")]
    [TypeIdentifier()]
    public interface InwSimplePrimitivesCB {
        
        [DispId(1610743808)]
        void Triangle([In] [MarshalAs(UnmanagedType.Interface)] InwSimpleVertex v1, [In] [MarshalAs(UnmanagedType.Interface)] InwSimpleVertex v2, [In] [MarshalAs(UnmanagedType.Interface)] InwSimpleVertex v3);
        
        [DispId(1610743809)]
        void Line([In] [MarshalAs(UnmanagedType.Interface)] InwSimpleVertex v1, [In] [MarshalAs(UnmanagedType.Interface)] InwSimpleVertex v2);
        
        [DispId(1610743810)]
        void Point([In] [MarshalAs(UnmanagedType.Interface)] InwSimpleVertex v1);
        
        /// <summary>
        /// SnapPoint is separate from Point, so an implementation can tell snap locations apart
        /// from drawn points.
        /// </summary>
        [DispId(1610743811)]
        void SnapPoint([In] [MarshalAs(UnmanagedType.Interface)] InwSimpleVertex v1);
    }
    
    [ComImport()]
    [Guid("3EF67071-EEB7-4E23-BACD-6A7251492A37")]
    [TypeIdentifier()]
    public interface InwSimpleVertex : Autodesk.Navisworks.Api.Interop.ComApi.InwBase {
        
        /// <summary>
        /// Coord, normal and color are VARIANTs returned as object. Whether normal or color holds
        /// data depends on the flags given to GenerateSimplePrimitives.
        /// </summary>
        object coord {
            [DispId(1610809344)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
        }
        
        object normal {
            [DispId(1610809346)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
        }
        
        object color {
            [DispId(1610809347)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
        }
    }
    
    /// <summary>
    /// Values are fixed integers that the COM side reads, so existing numbers must not be changed
    /// or reordered.
    /// </summary>
    [TypeIdentifier("308EC718-23A0-4352-BDA5-DA3214863232", "Autodesk.Navisworks.Api.Interop.ComApi.nwEObjectType")]
    public enum nwEObjectType {
        
        eObjectType_Reserved = 0,
        
        eObjectType_nwLBox3f = 1,
        
        eObjectType_nwLPos3f = 2,
        
        eObjectType_nwLVec3f = 3,
        
        eObjectType_nwNvViewPoint = 4,
        
        eObjectType_nwNvCamera = 5,
        
        eObjectType_nwOpAnimView = 6,
        
        eObjectType_nwOpAnonView = 7,
        
        eObjectType_nwOpComment = 8,
        
        eObjectType_nwOpCutView = 9,
        
        eObjectType_nwOpFolderView = 10,
        
        eObjectType_nwOpView = 11,
        
        eObjectType_nwLRotation3f = 12,
        
        eObjectType_nwOaClipPlane = 13,
        
        eObjectType_nwLUnitVec3f = 14,
        
        eObjectType_nwLPlane3f = 15,
        
        eObjectType_nwOpSelectionSet = 16,
        
        eObjectType_nwOaPath = 17,
        
        eObjectType_nwOpSelection = 18,
        
        eObjectType_nwOclClashTest = 19,
        
        eObjectType_nwOaProperty = 20,
        
        eObjectType_nwOaSpotLight = 21,
        
        eObjectType_nwOaPointLight = 22,
        
        eObjectType_nwOaDistantLight = 23,
        
        eObjectType_nwLTransform3f = 24,
        
        eObjectType_nwOaNat64Attribute = 25,
        
        eObjectType_nwOaNameAttribute = 26,
        
        eObjectType_nwOaTextAttribute = 27,
        
        eObjectType_nwOaURLAttribute = 28,
        
        eObjectType_nwOaMaterial = 29,
        
        eObjectType_nwOaPropertyAttribute = 30,
        
        eObjectType_nwOpFind = 31,
        
        eObjectType_nwOpFindCondition = 32,
        
        eObjectType_nwOpFindSpec = 33,
        
        eObjectType_nwOpUserSelectionTreeSpec = 34,
        
        eObjectType_nwOpUserFindSpec = 35,
        
        eObjectType_nwURL = 36,
        
        eObjectType_nwURLOverride = 37,
        
        eObjectType_nwSmartTagsOpts = 38,
        
        eObjectType_nwOaPropertyVec = 39,
        
        eObjectType_nwOaPublishAttribute = 40,
        
        eObjectType_nwOpSelectionSetFolder = 41,
    }
    
    /// <summary>
    /// The values are powers of two and are meant to be combined with bitwise OR. The enum has no
    /// Flags attribute, so combined values such as 6 print as numbers.
    /// </summary>
    [TypeIdentifier("308EC718-23A0-4352-BDA5-DA3214863232", "Autodesk.Navisworks.Api.Interop.ComApi.nwEVertexProperty")]
    public enum nwEVertexProperty {
        
        eNONE = 0,
        
        eNORMAL = 1,
        
        eCOLOR = 2,
        
        eTEX_COORD = 4,
    }
}
