using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.Frame
{
  /// <summary>
  /// Abstract base class for menu items.
  /// </summary>
  public abstract class MenuItem : GenericObject2, IMenuItemAcceptor, IMenuItemBase
  {
    #region Accept
    public abstract void Accept(IMenuItemVisitor visitor);
    #endregion

    #region Owner
    /// <summary>
    /// Returns a reference to object in which this object is contained.
    /// May be null if this object is not contained in any object.
    /// </summary>
    public MenuItemCollection Owner
    {
      get { return _owner; }
      set { _owner = value; }
    }
    #endregion
    #region Member variables
    MenuItemCollection _owner = null;
    #endregion

    #region IMenuItemBase implementation

    /// <summary>
    /// Throws NullReferenceException when the item is not in any collection.
    /// </summary>
    IMenuItemBase IMenuItemBase.Parent
    {
      get { return _owner.Parent; }
    }

    #endregion
  }
}
