using System;
using BRARARIO.Common;

namespace BRARARIO.Common.Example
{
    /// <summary>
    /// Bills one admission the way a hospital program does:
    /// BRARARIO.Common.Example.exe IPD-connection zone chart visit
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 4)
            {
                Console.WriteLine("usage: BRARARIO.Common.Example.exe <IPD connection name> <zone> <chart no> <visit no>");
                return 2;
            }
            bool result = new AccountController().TransferAccount(args[0], args[1], args[2], args[3]);
            Console.WriteLine("TransferAccount(" + string.Join(", ", args) + ") = " + result);
            return 0;
        }
    }
}
