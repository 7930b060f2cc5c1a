/*
 * Parses switches of the form -x or /x, with the value written directly after the letter, into a
 * map from switch letter to text, and answers lookups on that map. Arguments not starting with -
 * or / are ignored. When case is ignored, both stored and queried letters are lowered, so -F and
 * -f are the same switch.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Security.Cryptography;


namespace MELMETIX.Corelib
{
/// This class handles parameters in the command line
    public class CommandLineParameters
    {
        protected Dictionary<char, string> parameters = new Dictionary<char, string>(); //command line paramters
        protected bool ignoreCase = false;

    /// Constructor
    /// \param args              the command line parameters passed to your program
    /// \param ignoreCase        ignore case for parameters
        public CommandLineParameters(string[] Args, bool IgnoreCase)
        {
            ignoreCase = IgnoreCase;
            foreach (string Arg in Args)
            {
                // For /fC:\out the key is f and the value is C:\out. A bare - or / throws because
                // there is no letter, and a repeated switch throws because Dictionary.Add rejects
                // duplicate keys.
                if (Arg.StartsWith("-") || Arg.StartsWith("/"))
                {
                    if (ignoreCase)
                    {
                        parameters.Add(Arg.Substring(1, 1).ToLower()[0], Arg.Substring(2));
                    }
                    else
                    {
                        parameters.Add(Arg.Substring(1, 1)[0], Arg.Substring(2));
                    }
                }
            }
        }
        /// <summary>
        /// Case is ignored by default.
        /// </summary>
        public CommandLineParameters(string[] Args)
            : this(Args, true)
        { }

        /// tests if the given switch exists
        /// \param Switch the switch we would like to test
        /// \return       true if the switch exists
        public bool Exists(char Parameter)
        {
            if (ignoreCase)
            {
                return parameters.ContainsKey(Parameter.ToString().ToLower()[0]);
            }
            else
            {
                return parameters.ContainsKey(Parameter);
            }
        }

        /// tests if the given switch exists and is not empty
        /// \param Switch the switch we would like to test
        /// \return       true if the switch exists and is not empty
        public bool ExistsNotEmpty(char Parameter)
        {
            // A missing switch also gives an empty value, so both -x with no text and an absent
            // switch return false.
            return Value(Parameter) != "";
        }

        /// returns parameter value
        /// \param Switch the switch we would like to get the value of
        /// \return       the value of the switch, if not found it returns ""
        public string Value(char Parameter)
        {
            string Result = "";
            if (Exists(Parameter))
            {
                if (ignoreCase)
                {
                    // The same lowering used when storing is applied here, so the lookup key
                    // matches the stored one.
                    Result = parameters[Parameter.ToString().ToLower()[0]];
                }
                else
                {
                    Result = parameters[Parameter];
                }
            }
            return Result;
        }
    }
}
