/*
 * Command-line example that opens a ModelsController on a save folder, selects the microphone
 * given as the second argument and registers any further arguments as key phrases. It then prints
 * the microphones, each key phrase with its model folder and file paths, the key phrase folders
 * with the files found in them, and the LPE package path with whether it exists and its size. Exit
 * code 1 means too few arguments or a caught ArgumentException, and 0 means success.
 */
using System;

namespace RennoRix.Example
{
    /// <summary>
    /// Registers a microphone and its key phrases in a save folder, then prints where their model files
    /// and the LPE package belong and what of them is there. The model files come from outside.
    /// </summary>
    static class Program
    {
        static int Main(string[] _args)
        {
            // Fewer than two arguments means no microphone name, so it exits with 1 before the
            // save folder is touched.
            if (_args.Length < 2)
            {
                Console.WriteLine("Usage: RennoRix.Example <save folder> <microphone name> [key phrase name ...]");
                return 1;
            }

            try
            {
                // The using block disposes the controller even when an ArgumentException leaves it
                // for the catch below.
                using (ModelsController l_mc = new ModelsController(_args[0]))
                {
                    l_mc.SelectMicrophone(_args[1]);
                    // Arguments from index 2 onward are key phrases; with exactly two arguments
                    // nothing is registered.
                    for (int l_argCtr = 2; l_argCtr < _args.Length; l_argCtr++)
                    {
                        l_mc.RegisterKeyPhrase(_args[l_argCtr]);
                    }

                    Console.WriteLine("Microphones: " + String.Join(", ", l_mc.GetMicsList()));
                    string[] l_keyPhrases = l_mc.GetKeyPhrasesList();
                    Console.WriteLine("Key phrases of " + l_mc.GetSelectedMicrophone() + ": " + String.Join(", ", l_keyPhrases));
                    foreach (string l_keyPhrase in l_keyPhrases)
                    {
                        // The three paths start null and are filled through ref by
                        // GetUserModelsPaths.
                        string l_modelsDir = null, l_kpdModelPath = null, l_svModelPath = null;
                        l_mc.GetUserModelsPaths(l_keyPhrase, ref l_modelsDir, ref l_kpdModelPath, ref l_svModelPath);
                        Console.WriteLine(l_keyPhrase + ":");
                        Console.WriteLine("  folder: " + l_modelsDir);
                        Console.WriteLine("  KPD model: " + l_kpdModelPath);
                        Console.WriteLine("  SV model: " + l_svModelPath);
                    }

                    string[] l_names = null;
                    string[,] l_files = null;
                    // Only the returned count of rows is read, because the arrays can be longer
                    // than that (the tests expect a null name past the last entry).
                    int l_count = l_mc.GetKeyPhrasesFiles(ref l_names, ref l_files);
                    Console.WriteLine("Key phrase folders: " + l_count);
                    for (int l_ctr = 0; l_ctr < l_count; l_ctr++)
                    {
                        // A null file slot prints as "-" rather than an empty gap.
                        Console.WriteLine("  " + l_names[l_ctr] + ": " + (l_files[l_ctr, 0] ?? "-") + " " + (l_files[l_ctr, 1] ?? "-"));
                    }

                    Console.WriteLine("LPE package: " + l_mc.GetLpePackagePath());
                    if (l_mc.LpePackageExists(_args[1]))
                    {
                        Console.WriteLine("  exists, " + l_mc.GetLpePackageFileSize() + " bytes");
                    }
                    else
                    {
                        Console.WriteLine("  missing");
                    }
                }
            }
            catch (ArgumentException l_ex)
            {
                // Only ArgumentException becomes a message and exit code 1; any other exception is
                // not caught here.
                Console.WriteLine(l_ex.Message);
                return 1;
            }

            return 0;
        }
    }
}
