// Stand-in for the Navisworks host program's COM API: the base interfaces that the add-in's
// interop declarations name but do not hold. Compiled into the add-in's assembly (see
// src/valrilix.csproj), since Mono has no COM type equivalence.
namespace Autodesk.Navisworks.Api.Interop.ComApi
{
    /// <summary>
    /// Base of every COM API object.
    /// </summary>
    public interface InwBase
    {
    }

    /// <summary>
    /// An item's node in the property window.
    /// </summary>
    public interface InwGUIPropertyNode
    {
    }

    /// <summary>
    /// A transform.
    /// </summary>
    public interface InwLTransform3f
    {
    }

    /// <summary>
    /// A transform, second version.
    /// </summary>
    public interface InwLTransform3f2
    {
    }

    /// <summary>
    /// Base of the COM API collections.
    /// </summary>
    public interface InwCollBase
    {
    }

    /// <summary>
    /// A piece of an item's geometry.
    /// </summary>
    public interface InwOaFragment
    {
    }

    /// <summary>
    /// A piece of an item's geometry, second version.
    /// </summary>
    public interface InwOaFragment2
    {
    }

    /// <summary>
    /// The state of the open document.
    /// </summary>
    public interface InwOpState
    {
    }

    /// <summary>
    /// The state of the open document, second version.
    /// </summary>
    public interface InwOpState2
    {
    }
}
