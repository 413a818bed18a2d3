/*
 * Copies a text file line by line from the input path to the output path given on the command
 * line. Lines that start with any comment prefix are dropped, and each name from name=value
 * arguments is replaced by its value. The CommandLine parser fills Options, and Main's callback
 * builds the replacement map and streams the file through the filter and the replacements.
 * Progress goes to the console and failures go to the log4net logger.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CommandLine;

namespace textreplacer
{
    class Program
    {
        private static readonly ILog log =
            LogManager.GetLogger(typeof(Program));

        static void Main(string[] args)
        {

            // When parsing fails, the WithParsed callback does not run, so no file is read or
            // written.
            Parser.Default.ParseArguments<Options>(args)
                .WithParsed(o =>
                {
                    try
                    {

                        var addParams = o.AdditionalParams.ToList();
                        var paramsKV = new Dictionary<string, string>();
                        addParams.ForEach(x =>
                        {
                            // Splitting into at most two parts keeps any later '=' in the value,
                            // so "a=b=c" maps "a" to "b=c". An argument with no '=' makes sp[1]
                            // throw, and a repeated name makes Add throw; both end in the catch
                            // below.
                            var sp = x.Split(new char[] { '=' }, 2);
                            paramsKV.Add(sp[0], sp[1]);
                        });

                        var comments = o.Comments.ToArray();

                        string input = Path.GetFullPath(o.Input);
                        string output = Path.GetFullPath(o.Output);

                        Console.WriteLine($"Started copying {input} to {output}");
                        if (addParams.Count > 0)
                        {
                            foreach (var pair in paramsKV)
                            {
                                Console.WriteLine($"{pair.Key} -> {pair.Value}");
                            }
                        }

                        // The output file is created or overwritten, and both streams are closed
                        // by the using blocks even when an exception escapes.
                        using (StreamReader reader = new StreamReader(input))
                        using (StreamWriter writer = new StreamWriter(output))
                        {
                            string line;
                            while ((line = reader.ReadLine()) != null)
                            {

                                if (comments.Length > 0)
                                {
                                    bool skip = false;
                                    foreach (var comment in comments)
                                    {
                                        // Only a prefix at the very start counts, so an indented
                                        // comment line is kept.
                                        if (line.StartsWith(comment))
                                        {
                                            skip = true;
                                            break;
                                        }
                                    }
                                    if (skip)
                                        continue;
                                }


                                if (paramsKV.Count > 0)
                                {
                                    // Each replacement runs on the result of the ones before it,
                                    // in the map's enumeration order. With a=b and b=c, "a"
                                    // becomes "b" and then "c" if a is enumerated first.
                                    foreach (var pair in paramsKV)
                                    {
                                        if (line.Contains(pair.Key))
                                        {
                                            line = line.Replace(pair.Key, pair.Value);
                                        }
                                    }
                                }

                                // WriteLine appends Environment.NewLine, so line endings follow
                                // the platform and the last line always ends with a newline.
                                writer.WriteLine(line);
                            }
                        }

                        Console.WriteLine("Finished copying");
                    }
                    catch (Exception e)
                    {
                        // Errors go only to the log, "Finished copying" is never printed and the
                        // process exits with 1.
                        log.Error(e.ToString());
                        Environment.ExitCode = 1;
                    }

                });
        }

        public class Options
        {
            [Option('i', "input", Required = true, HelpText = "Input path file.")]
            public string Input { get; set; }

            [Option('o', "output", Required = true, HelpText = "Output path file.")]
            public string Output { get; set; }

            [Option('c', "comment", Required = false, Separator = ':',
                HelpText = "Comments syntax in file. Multiple values allowed separated by \":\" -c /:#.")]
            public IEnumerable<string> Comments { get; set; }

            /// <summary>
            /// This index-0 sequence collects every positional argument.
            /// </summary>
            [Value(0, HelpText = "Parameters to replace in output. " +
                "Syntax for params: name=new_value.")]
            public IEnumerable<string> AdditionalParams { get; set; }
        }
    }
}
