using System;
using System.Globalization;

/// <summary>
/// The start: builds the level, then runs each line typed on standard input and shows the level.
/// </summary>
public static class Program
{
    public static void Main()
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Level level = new Level();
        for (string line; (line = Console.ReadLine()) != null;)
        {
            level.Run(line);
            Console.WriteLine(level.Describe() + Environment.NewLine);
        }
    }
}
