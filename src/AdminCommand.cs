/*
 * Gates console commands so their RunAsAdmin logic runs only when a network instance exists and
 * the local player is admin or host; otherwise it prints a refusal.
 */
using Jotunn.Entities;

namespace Agartha
{
    internal abstract class AdminCommand : ConsoleCommand
    {
        /// <summary>
        /// Sealed so subclasses cannot override Run and skip the admin check.
        /// </summary>
        public sealed override void Run(string[] args)
        {
            ZNet zn = ZNet.instance;
            if (zn == null || !zn.LocalPlayerIsAdminOrHost())
            { Console.instance.Print(Name + ": admin only."); return; }
            RunAsAdmin(args);
        }

        protected abstract void RunAsAdmin(string[] args);

        protected static void Print(string s) { Console.instance.Print(s); }
    }
}
