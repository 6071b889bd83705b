using System;

using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;

using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Views;
using System.Collections.Generic;
using System.Globalization;

namespace PELTELOR.ElreVia.Frame
{
	/// <summary>
	/// Represents a toolbar
	/// </summary>
	[TypeGuid("{66F789CF-103C-4468-9061-8F9F2C328B4F}")]
#pragma warning disable 618
	[StorageVersion("3.3.0.0")]
#pragma warning restore 618
	public class Toolbar : GenericObject2, IToolbarAcceptor, IToolbar2, IToolbar
	{
		#region Public members
		/// <summary>
		/// The unique ID of the toolbar
		/// </summary>
		/// <value>the unique ID of the toolbar</value>
		public Guid Guid
		{
			// The guid is created once per instance and then stored with the object, so it stays
			// the same after saving and loading.
			get	{ return _guid; }
		}
	
		/// <summary>
		/// The name
		/// </summary>
		/// <value>the name of the toolbar</value>
		public string Name
		{
			get
			{
				return _stName;
			}
			set	
			{
				// Null names are rejected here, but SetDefaultName does not check for null.
				if (value == null)
				{
					throw new ArgumentNullException();
				}
				_stName = value;
			}
		}
		
		/// <summary>
		/// Visibility of the toolbar
		/// </summary>
		/// <value>the visibility flag</value>
		public bool Visible
		{
			get { return _bVisible; }
			set
			{		
				_bVisible = value;
			}
		}
		
		/// <summary>
		/// The toolbar items
		/// </summary>
		/// <value>the collection</value>
		public ToolbarItemCollection Items
		{
			get { return _items; }
		}
		
		#endregion

		#region Internal members
		
		/// <summary>
		/// Constructs a new toolbar
		/// </summary>
		public Toolbar() {}

		/// <summary>
		/// Constructs a new toolbar with the given title
		/// </summary>
		/// <param name="stName">the title of the toolbar</param>
		public Toolbar(string stName)
		{
			// Going through the property applies the null check, so new Toolbar(null) throws.
			Name = stName;
		}
		
		/// <summary>
		/// Accepts an IToolbarVisitor
		/// </summary>
		/// <param name="visitor">the visitor to be accepted</param> 
		public void Accept(IToolbarVisitor visitor)
		{
			if (visitor == null)
			{
				throw new ArgumentNullException("visitor");
			}
			
			visitor.Visit(this);
		}
		
		#endregion

		#region Structural members
		
		[DefaultSerialization("Name")]
		[DefaultDuplication(DuplicationMethod.Shallow)]
		[StorageVersion("3.3.0.0")]
		string _stName;
		
		[DefaultSerialization("Visible")]
		[DefaultDuplication(DuplicationMethod.Shallow)]
		[StorageVersion("3.3.0.0")]
		bool _bVisible = true;
		
		[DefaultSerialization("Items")]
		[DefaultDuplication(DuplicationMethod.Deep)]
		[StorageVersion("3.3.0.0")]
		readonly ToolbarItemCollection _items = new ToolbarItemCollection();

		[DefaultSerialization("Guid")]
		[DefaultDuplication(DuplicationMethod.Shallow)]
		[StorageVersion("3.3.0.0")]
		Guid _guid = Guid.NewGuid();
		
		#endregion

		#region IToolbar Members
		
		string IToolbar.DefaultName
		{
			get { return _stName; }
		}
		
		IDictionary<CultureInfo, string> IToolbar.LocalizedNames
		{
			// A new empty dictionary is returned on every call, so localized names are never
			// stored and lookups always fall back to the default name.
			get { return new Dictionary<CultureInfo, string>(); }
		}
		
		IList<IToolbarItemBase> IToolbar.Items
		{
			get { return _items; }
		}
		
		#endregion
		
		/// <summary>
		/// The default name is translatable, and it returns the internal _stName,
		/// so it should not be translated here. However, if the IToolbarConfiguration
		/// is used directly to create a new Toolbar (e.g. configuration dialog),
		/// this method provides a back-channel to set it.
		/// </summary>
		public void SetDefaultName(string stDefaultName)
		{
			// Writes the field directly, without the null check in the Name setter.
			_stName = stDefaultName;
		}
		
	}
	
}
