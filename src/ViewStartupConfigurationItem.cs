/*
 * One saved request to open a view in the next session. It consists of a view factory guid and an
 * originator string, both stored as serialized fields and exposed read-only.
 */
using System;

using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.Frame
{
	[TypeGuid("{E098C07F-10ED-4c39-BB87-01C2C4A0153B}")]
	[StorageVersion("3.4.0.0")]
	public class ViewStartupConfigurationItem : GenericObject2
	{
		[DefaultSerialization("ViewFactoryGuid")]
		[StorageVersion("3.4.0.0")]
		[DefaultDuplication(DuplicationMethod.Shallow)]
		private Guid _viewFactoryGuid;

		[DefaultSerialization("Originator")]
		[StorageVersion("3.4.0.0")]
		[DefaultDuplication(DuplicationMethod.Shallow)]
		private readonly string _stOriginator;
		/// <summary>
		/// The parameterless constructor leaves the guid empty and the originator null.
		/// </summary>
		public ViewStartupConfigurationItem()
		{
		}
		/// <summary>
		/// Both values are set only here and have no setters afterwards.
		/// </summary>
		internal ViewStartupConfigurationItem(Guid viewFactoryGuid, string stOriginator)
		{
			_viewFactoryGuid = viewFactoryGuid;
			_stOriginator = stOriginator;
		}

		internal Guid ViewFactoryGuid
		{
			get
			{
				return _viewFactoryGuid;
			}
		}
		internal string Originator
		{
			get
			{
				return _stOriginator;
			}
		}
	}
}
