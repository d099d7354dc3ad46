using System;

/// <summary>
/// Starts the game at its menu, or with the argument "builder" the level builder, and reads one
/// command a line from standard input.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Func<string, string> execute;
        if (args.Length > 0 && args[0] == "builder")
        {
            execute = new BuilderConsole().Execute;
            Console.WriteLine(BuilderConsole.Help);
        }
        else
        {
            execute = new GameConsole().Execute;
            Console.Write(GameConsole.Screen());
            Console.WriteLine(GameConsole.Help);
        }

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // As the engine does, an error in a script is logged and the session goes on.
            try
            {
                Console.Write(execute(line));
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }
    }
}
