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
            string[] a = new string[8];
            for (int i = 0; i < a.Length; i++)
            {
                a[i] = i < args.Length ? args[i] : "";
            }
            new OperPdf(a[0], a[1], a[2], a[3], a[4], a[5], a[6], a[7]);
        }
    }
}
