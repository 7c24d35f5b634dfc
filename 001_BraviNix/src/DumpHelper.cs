/*
 * Prints text to the console after one space per level, so nested dump calls show their depth as
 * indentation.
 */
using System;

namespace BraviNix
{
    public  class DumpHelper
    {
        static public void dump(int level, string text)
        {
            string preText = "";
            for (int i = 0; i < level; i++)
            {
                preText += " ";
            }
            preText += text;
            System.Console.WriteLine(preText);
        }
    }
}
