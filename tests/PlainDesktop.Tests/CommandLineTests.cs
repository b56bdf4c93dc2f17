using System;
using System.Drawing;
using PlainDesktop;
using Xunit;

namespace PlainDesktop.Tests
{
	public class CommandLineTests
	{
		[Fact]
		public void ColorArgument()
		{
			Assert.Equal(ECmd.SimpleColor, Program.ReadCommand(new[] { "-color", "255,0,0" }, 0, false, out object para));
			Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), ((Color)para).ToArgb());
			Assert.Equal(ECmd.Error, Program.ReadCommand(new[] { "-color", "12,zz" }, 0, false, out _));
			Assert.Equal("色の指定が不正です。値: 12,zz", Program.ErMsg);
		}
	}
}
