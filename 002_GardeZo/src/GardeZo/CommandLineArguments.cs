/*
 * Parses command-line arguments of the form NAME:value into a server, a database list, a document
 * GUID and key, and an authentication code. Parsing runs in the constructor or in Parse. Setting
 * ArgList alone only stores the array until Parse() is called.
 */
using System;

namespace GardeZo
{
    public class CommandLineArguments
    {
        private string strServer = "";
        /// <summary>
        /// -1 means no AUTHENTICATION argument or an unrecognised one; 0 is WINDOWS and 1 is SQL.
        /// </summary>
        private int intAuth = -1;
        string[] args;
        /// <summary>
        /// DBs, DocGUID and DocKey stay null until their argument appears.
        /// </summary>
        string[] strDBs;
        string strDocGUID;
        string strDocKey;

        public string[] ArgList
        {
            set { args = value; }
        }

        public int Authentication
        {
            get { return intAuth; }
        }
        public string Server
        {
            get { return strServer; }
        }
        public string[] DBs
        {
            get { return strDBs; }
        }

        public string DocGUID
        {
            get { return strDocGUID; }
        }
   
        public string DocKey
        {
            get { return strDocKey; }
        }

        public CommandLineArguments(string[] ArgList)
        {
            args = ArgList;
            Parse();
        }

        public void Parse(string[] ArgList)
        {
            args = ArgList;
            Parse();
        }

        public void Parse()
        {
            try
            {
                // Later duplicates overwrite earlier values. A null array throws and the exception
                // is rethrown.
                foreach (string oneArg in args)
                {
                    // Requires a colon after at least one character and something after the colon,
                    // so "SERVER:" and ":X" are skipped.
                    if (oneArg.IndexOf(':') >= 1 && oneArg.Length - 1 != oneArg.IndexOf(':'))
                    {
                        // Key matching ignores case and spaces around the key, so "server :ABC"
                        // sets Server to "ABC". Unknown keys are ignored.
                        switch (oneArg.ToUpper().Substring(0, oneArg.IndexOf(':')).Trim())
                        {
                            case "SERVER":
                                strServer = oneArg.Substring(oneArg.IndexOf(':') + 1).Trim();
                                break;


                            case "DB":
                                // DB values are split on commas without trimming, so "DB:A, B"
                                // gives "A" and " B".
                                strDBs = oneArg.Substring(oneArg.IndexOf(':') + 1).Split(',');
                                break;

                            case "DGUID":
                                strDocGUID = oneArg.Substring(oneArg.IndexOf(':') + 1).Trim();
                                break;

                            case "DKEY":
                                strDocKey = oneArg.Substring(oneArg.IndexOf(':') + 1).Trim();
                                break;

                            case "AUTHENTICATION":

                                // The value is trimmed and uppercased, so "Authentication:
                                // windows" gives 0. Any other value resets the code to -1.
                                string authentication = oneArg.Substring(oneArg.IndexOf(':') + 1).Trim().ToUpper();
                                switch (authentication)
                                {
                                    case "WINDOWS":
                                        intAuth = 0;
                                        break;

                                    case "SQL":
                                        intAuth = 1;
                                        break;

                                    default:
                                        intAuth = -1;
                                        break;
                                }

                                break;


                            default:
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
    }
}
