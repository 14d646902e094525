using System;

namespace Example
{
    /// <summary>The start: loads a scene (default the boot scene "Loading"), then reads command lines
    /// from standard input until it ends. See Host for the commands.</summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string scene = args.Length > 0 ? args[0] : "Loading";
            Host.Start(scene, Console.Out);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (!Host.Command(line)) break;
            }
            return 0;
        }
    }
}
