using System;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Frame;
using Xunit;

namespace PELTELOR.ElreVia.Frame.Tests
{
	public class CommandBatchTests
	{
		[Fact]
		public void FullScreenRejectsArgumentsAndNullArguments()
		{
			var command = new FullScreenCommand();
			Assert.Throws<BatchTooManyArgumentsException>(() => command.ExecuteBatch(new[] { "on" }));
			Assert.Throws<ArgumentNullException>(() => command.ExecuteBatch(null));
		}
	}
}
