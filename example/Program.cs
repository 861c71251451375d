using System;

namespace HostExample
{
    /// <summary>
    /// Starts the host example: one connected mouse, then a line a command from standard input
    /// until it ends (see README.md).
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            var host = new HostExample();
            Console.WriteLine(host.Describe());

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Console.WriteLine($"> {line}");
                Console.WriteLine(host.Execute(line));
            }
        }
    }
}
