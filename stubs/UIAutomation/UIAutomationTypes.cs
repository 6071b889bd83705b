// Stand-in for the framework's UIAutomationTypes assembly (Mono has none): the identifiers the
// plug-in's UI Automation providers use, with the ids UI Automation gives them.

namespace System.Windows.Automation
{
	public class AutomationIdentifier
	{
		internal AutomationIdentifier(int id)
		{
			Id = id;
		}

		/// <summary>
		/// Only the id is kept here; the framework's AutomationIdentifier also offers
		/// ProgrammaticName, which this stub lacks.
		/// </summary>
		public int Id { get; }
	}

	public class AutomationProperty : AutomationIdentifier
	{
		internal AutomationProperty(int id) : base(id) { }
	}

	public class AutomationPattern : AutomationIdentifier
	{
		internal AutomationPattern(int id) : base(id) { }
	}

	public class ControlType : AutomationIdentifier
	{
		internal ControlType(int id) : base(id) { }

		/// <summary>
		/// This is the only control type defined here; the framework's ControlType also defines
		/// Button, Edit and the others.
		/// </summary>
		public static readonly ControlType Custom = new ControlType(50025);
	}

	public static class AutomationElementIdentifiers
	{
		public static readonly AutomationProperty ControlTypeProperty = new AutomationProperty(30003);
		public static readonly AutomationProperty LocalizedControlTypeProperty = new AutomationProperty(30004);
		public static readonly AutomationProperty NameProperty = new AutomationProperty(30005);
		public static readonly AutomationProperty IsKeyboardFocusableProperty = new AutomationProperty(30009);
		public static readonly AutomationProperty AutomationIdProperty = new AutomationProperty(30011);
		public static readonly AutomationProperty IsControlElementProperty = new AutomationProperty(30016);
		public static readonly AutomationProperty IsContentElementProperty = new AutomationProperty(30017);
		public static readonly AutomationProperty IsInvokePatternAvailableProperty = new AutomationProperty(30031);
		public static readonly AutomationProperty IsValuePatternAvailableProperty = new AutomationProperty(30043);
	}

	public static class InvokePatternIdentifiers
	{
		public static readonly AutomationPattern Pattern = new AutomationPattern(10000);
	}

	public static class ValuePatternIdentifiers
	{
		public static readonly AutomationPattern Pattern = new AutomationPattern(10002);
	}
}
