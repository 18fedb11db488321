/*
 * Static helpers with no shared state: quoting text for a single-quoted script literal,
 * downloading a URL's body as text, checking by reflection that a set of methods matches required
 * signatures, and turning text into a comma-separated list of numbers and back. Decrypt reverses
 * Encrypt, so a string passed through both comes back unchanged.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace LanlaLor
{
    public static class QMCLib
    {
        const string URL = "";

        public static string EscapeQuotes(string line, bool addQuotes = true)
        {
            // Backslashes are doubled before the quotes are escaped, so the backslashes added for
            // quotes are not doubled again; for example a'b becomes 'a\'b'.
            line = line.Replace("\r", " ").Replace("\n", " ").Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("'", "\\'");

            return ((addQuotes) ? ("'" + line + "'") : line);
        }

        public static async Task<string> GetUrl(string uri)
        {
            using (var response = await WebRequest.Create(uri).GetResponseAsync())
            using (var streamReader = new System.IO.StreamReader(response.GetResponseStream()))
            {
                return streamReader.ReadToEnd();
            }
        }

        public static bool ClassHasMinimals(System.Reflection.MethodInfo[] existingMethods, System.Reflection.MethodInfo[] minMethods)
        {
            bool correct = true;
            IDictionary<string, string> existingSignatures = new Dictionary<string, string>();


            foreach (var method in existingMethods)
            {
                // Do the params of the function signature and arg type
                string signature = "";
                // The signature repeats the return type once per parameter, so a parameterless
                // method gets an empty signature and its return type is never compared.
                foreach (var par in method.GetParameters())
                {
                    signature += method.ReturnType.Name + " > " + par.ParameterType.Name + " " + par.Name + " = " + par.HasDefaultValue + ", ";
                }
                // Only the first overload seen for each name is kept.
                if (!existingSignatures.ContainsKey(method.Name))
                    existingSignatures.Add(method.Name, signature);
            }

            foreach (var method in minMethods)
            {
                if (method.Name == "Equals") continue;




                // Do the params of the function signature and arg type
                string signature = "";
                foreach (var par in method.GetParameters())
                {
                    signature += method.ReturnType.Name + " > " + par.ParameterType.Name + " " + par.Name + " = " + par.HasDefaultValue + ", ";
                }





                // A missing name or a differing signature clears the flag, and the loop keeps
                // going instead of stopping early.
                if (!existingSignatures.ContainsKey(method.Name))
                    correct = false;
                else
                {





                    string existingSignature = "";
                    existingSignatures.TryGetValue(method.Name, out existingSignature);

                    // Check against the required minimal's signature
                    if (existingSignature != signature)
                        correct = false;
                }

            }

            return correct;
        }


        public static string Encrypt(string data)
        {
            string ret = "";
            int i = 0;
            int len = data.Length;
            foreach (char ch in data)
            {
                i++;
                int v = ch;
                // Each character code is doubled and the number of characters after it is added;
                // for "AB", 65*2+1 and 66*2+0 give "131,132".
                ret += ((ret != "") ? "," : "") + ((v * 2) + (len - i)).ToString();
            }

            return ret;
        }

        public static string Decrypt(string data)
        {
            string ret = "";
            string[] arr = data.Split(',');

            int i = 0;
            int len = arr.Length;
            foreach (string charr in arr)
            {
                i++;
                int v = int.Parse(charr);
                // Undoes Encrypt using the item count; 131 at position 1 of 2 gives (131-1)/2 =
                // 65, which is 'A'.
                ret += (char)((v - (len - i)) / 2);
            }

            return ret;
        }


    }

}
