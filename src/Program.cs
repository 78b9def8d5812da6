using System;

namespace PubOperate
{
    /// <summary>
    /// Entry point: the calling program passes the task and its files as positional arguments.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            // Missing trailing arguments count as empty.
            string[] arguments = new string[8];
            for (int i = 0; i < arguments.Length; i++)
            {
                arguments[i] = i < args.Length ? args[i] : "";
            }
            new OperPdf(arguments[0], arguments[1], arguments[2], arguments[3], arguments[4], arguments[5], arguments[6], arguments[7]);
        }
    }
}
