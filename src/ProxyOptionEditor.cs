using System.Drawing;
using System.Windows.Forms;

using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Options;

namespace PELTELOR.ElreVia.Frame
{
    /// <summary>
    /// Eine öffentliche Klasse, die eine Instanz für die proxyoptionen deklariert.
    /// </summary>
    [TypeGuid("{B2F7C867-EBD6-4D2F-BECC-6D90D71FF99D}")]
    public class ProxyOptionEditor : IOptionEditor
    {
        /// <summary>
        /// Holt den <see cref="OptionRoot"/> von der Instanz/Editor.
        /// </summary>
        public OptionRoot OptionRoot
        {
            // This places the page under the ElreVia root of the options tree.
            get { return OptionRoot.ElreVia; }
        }

        /// <summary>
        /// Holt den Namen des Option-Editor, vom Option-Editor der dieses Interface implementiert
        /// </summary>
        public string Name
        {
            get { return Strings.ProxyOptionEditorName; }
        }

        /// <summary>
        /// Holt die Beschreibung des Option-Editor, vom Option-Editor der dieses Interface implementiert
        /// </summary>
        public string Description
        {
            get { return Strings.ProxyOptionEditorDescription; }
        }

        /// <summary>
        /// Holt das kleine Icon, welches dem Anwender in der Optionsbaumliste angezeigt wird.
        /// </summary>
        public Icon SmallIcon
        {
            get { return Strings.ProxySmall; }
        }

        /// <summary>
        /// Holt das große Icon, welches dem Anwender in der Optionsbaumliste angezeigt wird.
        /// </summary>
        public Icon LargeIcon
        {
            // The same icon is returned for both sizes.
            get { return SmallIcon; }
        }

        /// <summary>
        /// Erzeuge das Control dieses Option-Editors.
        /// </summary>
        /// <returns>Das <see cref="Control"/> dieses Option-Editors.</returns>
        public Control CreateControl()
        {
            // A new control is created on every call. Save expects to receive a control created
            // here.
            return new ProxyOptionControl();
        }

        /// <summary>
        /// Speichere die Änderungen dieses Option-Editors, der mit der Funktion <see cref="CreateControl"/> erzeugt wurde.
        /// </summary>
        /// <param name="control">Das <see cref="Control"/> dieses Option-Editors</param>
        /// <param name="stMessage">Eine stringvariable um die Fehlermeldung rauszugeben.</param>
        /// <param name="failedControl">Ein <see cref="Control"/>, im Falle eines Fehlers. Das entsprechende Control was den Fehler verursacht hat, wird hier zurück gegeben.</param>
        /// <returns>Eine Boolvariable, die true zurückgibt wenn keine Änderungen existieren oder wenn der Speichervorgang erfolgreich, und false wenn ein Fehler aufgetreten ist.</returns>
        public bool Save(Control control, ref string stMessage, ref Control failedControl)
        {
            // Passing any other control type throws InvalidCastException. The control's result is
            // passed back unchanged.
            return ((ProxyOptionControl)control).Save(ref stMessage, ref failedControl);
        }
    }
}
