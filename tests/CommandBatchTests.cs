using System;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Frame;
using Xunit;

namespace PELTELOR.ElreVia.Frame.Tests
{
	public class CommandBatchTests
	{
		// The batch rules of the dialog and window commands: null arguments, more arguments than the command takes,
		// and a run without a frame (headless) are refused before anything is shown; Options parses its page GUID first.
		[Fact]
		public void CommandsRefuseBadArgumentsAndAMissingFrame()
		{
			using (var host = new FrameHost())
			{
				ICommand[] commands =
				{
					new AboutCommand(), new DirectoriesCommand(), new FullScreenCommand(), new SelectObjectInNavigatorCommand(),
					new SelectParentObjectInNavigatorCommand(), new ToggleFirstPaneCommand(), new ToggleSecondPaneCommand(),
				};
				foreach (ICommand command in commands)
				{
					Assert.Throws<ArgumentNullException>(() => command.ExecuteBatch(null));
					Assert.Throws<BatchTooManyArgumentsException>(() => command.ExecuteBatch(new[] { "x" }));
					Assert.Throws<BatchInteractiveException>(() => command.ExecuteBatch(new string[0]));
				}

				var options = new OptionsCommand();
				Assert.Throws<BatchTooManyArgumentsException>(() => options.ExecuteBatch(new[] { Guid.Empty.ToString(), "x" }));
				Assert.Throws<FormatException>(() => options.ExecuteBatch(new[] { "not-a-guid" }));
				Assert.Throws<BatchInteractiveException>(() => options.ExecuteBatch(new[] { Guid.Empty.ToString() }));

				Assert.Throws<ArgumentNullException>(() => new www3sSoftwareComCommand().ExecuteBatch(null));
			}
		}
	}
}
