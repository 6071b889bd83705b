/*
 * Walks a menu structure recursively and applies MenuStructure.Unampersandify to the default and
 * every localized text of each popup item. Command, slot and separator items are left unchanged.
 */
using System.Globalization;

using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.Frame
{
	internal class RemoveAmpersandVisitor : IMenuItemVisitor
	{
		public void Visit(MenuStructure item)
		{
			foreach (MenuItem subitem in item.Items)
			{
				subitem.Accept(this);
			}
		}

		public void Visit(PopupMenuItem item)
		{
			item.Text = MenuStructure.Unampersandify(item.Text);
			foreach (CultureInfo culture in item.GetLocalizationCultures())
			{
				item.SetLocalizedText(culture, MenuStructure.Unampersandify(item.GetLocalizedText(culture, false)));
			}
			foreach (MenuItem subitem in item.Items)
			{
				subitem.Accept(this);
			}
		}

		public void Visit(CommandMenuItem item)
		{
		}

		public void Visit(SlotMenuItem item)
		{
		}

		public void Visit(SeparatorMenuItem item)
		{
		}

		/// <summary>
		/// The visitor has no fields, so one shared instance serves every traversal.
		/// </summary>
		internal static readonly RemoveAmpersandVisitor Singleton = new RemoveAmpersandVisitor();
	}
}
