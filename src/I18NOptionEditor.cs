/*
 * Registers the international settings page under Preferences, supplying its localized name and
 * description, an icon and a new I18NOptionControl on request. Save hands the page to the
 * control's Validate, which both checks and applies the chosen cultures, so a true result means
 * the settings are already stored.
 */
using System.Text;
using System.Windows.Forms;
using System.Drawing;

using PELTELOR.ElreVia.Core.Options;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Frame
{
	[TypeGuid("{58E328A4-6247-485e-919A-E2716F6ED181}")]
	public class I18NOptionEditor : IOptionEditor
	{
		#region IOptionEditor implementing

		public OptionRoot OptionRoot
		{
			get { return OptionRoot.Preferences; }
		}

		public string Name
		{
			get
			{
				return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "I18NOptionEditorName");
			}
		}

		public string Description
		{
			get
			{
				return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "I18NOptionEditorDescription");
			}
		}

		public Icon SmallIcon
		{
			get 
			{
				return APEnvironment.Engine.ResourceManager.GetIcon(GetType(),
					"PELTELOR.ElreVia.Frame.Resources.GlobeSmall.ico");
			}
		}

		public Icon LargeIcon
		{
			get
			{
				// The same small icon serves for both sizes.
				return SmallIcon;
			}
		}

		public Control CreateControl()
		{
			return new I18NOptionControl();
		}

		public bool Save(Control control, ref string stMessage, ref Control failedControl)
		{
			I18NOptionControl i18nOptionControl = (I18NOptionControl)control;
			return i18nOptionControl.Validate(ref stMessage, ref failedControl);
		}
		
		#endregion IOptionEditor implementing
	}
}
