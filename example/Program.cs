/*
 * Connects a CaoManagedProvController, using the first argument as its option string, and then
 * reads commands from standard input, one per line, until the input ends. Each line is split into
 * a call, a first word and the rest, and Run applies the call to the object on top of a stack of
 * opened objects. The controller sits at the bottom of that stack, and "open" pushes file objects
 * above it. Any exception a call throws is printed as an error, and the loop moves on to the next
 * line. Disconnect runs once the input is exhausted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using CaoProv.FTPS;
using ORiN2.ManagedCaoProvBase;

namespace Example
{
    /// <summary>
    /// Does the CAO host's part: connects a controller with the option given as the argument, then
    /// runs one call a line from standard input on the current object and prints the result.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var controller = new CaoManagedProvController();
            // With no argument the controller is connected with an empty option string.
            controller.Connect("Example", args.Length > 0 ? args[0] : "");

            // The objects opened so far; the last one is the current object.
            var opened = new Stack<CaoManagedProvBase>();
            // The controller is pushed first and "back" never pops the last entry, so Peek in Run
            // always has an object to return.
            opened.Push(controller);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                // A limit of 3 keeps any spaces inside the rest: "open a.txt @Create=File" gives
                // ["open", "a.txt", "@Create=File"]. An empty line gives [""], which Run reports
                // as an unknown call.
                string[] words = line.Trim().Split(new[] { ' ' }, 3);
                string first = words.Length > 1 ? words[1] : null;
                string rest = words.Length > 2 ? words[2] : "";
                try
                {
                    // Catching here means one failing line is reported without ending the session.
                    Run(opened, words[0], first, rest);
                }
                catch (Exception ex)
                {
                    PrintError(ex);
                }
            }

            controller.Disconnect();
        }

        private static void Run(Stack<CaoManagedProvBase> opened, string call, string first, string rest)
        {
            // Only the controller and objects returned by AddFile are ever pushed, so at least one
            // of the two casts below is non-null. A file-only call made while the controller is
            // current reaches the null file, and the exception that follows is printed as an error
            // by Main.
            CaoManagedProvBase current = opened.Peek();
            var file = current as CaoManagedProvFileBase;
            var controller = current as CaoManagedProvControllerBase;
            switch (call)
            {
                case "files":
                    Print(file != null ? file.get_FileNames("") : controller.get_FileNames(""));
                    break;
                case "open":
                    // The new object becomes current for every later line, until "back" pops it.
                    opened.Push(file != null ? file.AddFile(first, rest) : controller.AddFile(first, rest));
                    break;
                case "back":
                    if (opened.Count > 1)
                    {
                        opened.Pop();
                    }
                    break;
                case "props":
                    // The getters are wrapped in lambdas so that each property is read separately.
                    // A property the object refuses, such as Type on a directory, prints one error
                    // line, and the remaining properties are still printed.
                    var props = new Dictionary<string, Func<object>>
                    {
                        { "Attribute", () => file.Attribute },
                        { "Type", () => file.Type },
                        { "Size", () => file.Size },
                        { "DateLastModified", () => file.DateLastModified },
                        { "Path", () => file.Path },
                    };
                    foreach (var prop in props)
                    {
                        try
                        {
                            Console.WriteLine(prop.Key + ": " + Format(prop.Value()));
                        }
                        catch (Exception ex)
                        {
                            Console.Write(prop.Key + ": ");
                            PrintError(ex);
                        }
                    }
                    break;
                case "get":
                    Print(file.Value);
                    break;
                case "put":
                    // The two words are joined back into one string, so the Value set here is
                    // always text: "put abc" gives "abc " + "" and then "abc", and a bare "put"
                    // gives "".
                    file.Value = (first + " " + rest).TrimEnd();
                    break;
                case "exec":
                    // Parameter turns "path,false" into the [path, overwrite] array that Download
                    // and Upload accept; other text is passed as a string.
                    Print(current.Execute(first, Parameter(rest)));
                    break;
                case "copy":
                    file.Copy(first, rest);
                    break;
                case "move":
                    file.Move(first, rest);
                    break;
                case "delete":
                    // Only the third word of the line reaches Delete as its option.
                    file.Delete(rest);
                    break;
                default:
                    Console.WriteLine("error: unknown call " + call);
                    break;
            }
        }

        /// <summary>
        /// "path,true" or "path,false" is handed on as [path, overwrite]; other text as it is.
        /// </summary>
        private static object Parameter(string text)
        {
            // The last comma is used, so "a,b.txt,false" yields ["a,b.txt", false]. bool.TryParse
            // ignores case, so "True" also counts, while "up.txt,yes" stays a plain string.
            int comma = text.LastIndexOf(',');
            bool overwrite;
            if (comma >= 0 && bool.TryParse(text.Substring(comma + 1), out overwrite))
            {
                return new object[] { text.Substring(0, comma), overwrite };
            }

            return text;
        }

        /// <summary>
        /// A list of names is printed a name a line; any other value on one line.
        /// </summary>
        private static void Print(object value)
        {
            // A string array, such as a list of file names, prints one entry per line. A null
            // result prints nothing.
            if (value is string[])
            {
                foreach (string name in (string[])value)
                {
                    Console.WriteLine(name);
                }
            }
            else if (value != null)
            {
                Console.WriteLine(Format(value));
            }
        }

        private static string Format(object value)
        {
            if (value is Array)
            {
                // Format calls itself for each element, so a Raw result [true, message] prints as
                // "[True, message]", and bytes print as "[65, 10, 66]".
                return "[" + string.Join(", ", ((Array)value).Cast<object>().Select(Format)) + "]";
            }

            return Convert.ToString(value);
        }

        private static void PrintError(Exception ex)
        {
            if (ex is COMException)
            {
                // For COM errors the HRESULT is appended as eight hex digits, for example
                // 0x80110002 when a missing name is opened without @Create.
                Console.WriteLine("error: " + ex.Message + " (0x" + ex.HResult.ToString("X8") + ")");
            }
            else
            {
                Console.WriteLine("error: " + ex.Message);
            }
        }
    }
}
