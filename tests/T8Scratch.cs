using System;
using System.IO;
using Xunit;

namespace Game.Tests
{
	public class T8Scratch
	{
		[Fact]
		public void Explore()
		{
			string cmds = Environment.GetEnvironmentVariable("T8CMDS");
			if (cmds == null) return;
			TextWriter old = Console.Out;
			StringWriter w = new StringWriter();
			Console.SetOut(w);
			try
			{
				Harness.Start();
				Harness.RunUntil(() => Harness.Find("Canvas/UILayer/MainView") != null);
				if (Environment.GetEnvironmentVariable("T8PLACE") != "1") Harness.Unlock();
				Harness.EnterPlace(int.Parse(Environment.GetEnvironmentVariable("T8PLACE") ?? "2"));
				foreach (string line in cmds.Split(';'))
				{
					Harness.Command(line.Trim());
				}
			}
			catch (Exception e)
			{
				w.WriteLine("EXC " + e);
			}
			finally
			{
				Console.SetOut(old);
				File.WriteAllText("/tmp/t8/out.txt", w.ToString());
			}
		}
	}
}
