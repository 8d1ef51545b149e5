using System;
using FendeVel.QKB;

/// <summary>
/// Opens the knowledge base folder given first and shows what it makes of the text given after it.
/// </summary>
internal static class Program
{
	private static int Main(string[] args)
	{
		if (args.Length < 2)
		{
			Console.Error.WriteLine("usage: Example.exe <knowledge base folder> <text>");
			return 2;
		}
		string text = string.Join(" ", args, 1, args.Length - 1);
		using (IHost host = new Host("localhost"))
		{
			ISession session = host.Connect(args[0]).CreateSession(false);
			IQKB qkb = session.QKB;
			Console.WriteLine("Upper case: " + qkb.GenericUppercase(text));
		}
		return 0;
	}
}
