using Jotunn.Entities;

namespace Agartha;

// Base for the console commands (agartha_debug, agartha_tp, agartha_where).
// Every one is IsCheat; subclasses differ only in what they actually do,
// which is the one abstract member plus their own Name and Help.
internal abstract class CheatCommand : ConsoleCommand
{
    /// <summary>
    /// Sealed, so a subclass cannot make a command usable without cheats.
    /// </summary>
    public sealed override bool IsCheat => true;
    /// <summary>
    /// Sealed so every command goes through RunCheat and cannot bypass this base.
    /// </summary>
    public sealed override void Run(string[] args) => RunCheat(args);
    protected abstract void RunCheat(string[] args);

    protected static void Print(string s) => global::Console.instance.Print(s);
}
