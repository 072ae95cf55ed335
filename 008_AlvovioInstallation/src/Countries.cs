/*
 * Builds lists of localized country and US state names for the user to pick from, created once per
 * process through a lazily made single instance. The constructor first fills two comma-separated
 * code strings. It then splits them and resolves each code to a display name through UIStrings,
 * logging and skipping any code that fails. Country names are sorted, with the US name moved to
 * the top under en-US. A name-to-code map lets callers turn a chosen name back into its code.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Threading;
using Alvovio.Installation.Logging;

namespace Alvovio.Installation
{
    internal class Countries
    {
        /// <summary>
        /// Sorted display names; under en-US the US name sits first, ahead of the sorted rest.
        /// </summary>
        private List<string> _countries = new List<string>();
        /// <summary>
        /// Codes stay in source-list order, with US appended last under en-US, so an index here
        /// does not match the same index in _countries; GetCountryCode maps a name to its code
        /// instead.
        /// </summary>
        private List<string> _countrycodes = new List<string>();
        /// <summary>
        /// Maps each display name to its code, keyed by the localized name rather than the code.
        /// </summary>
        private Dictionary<string, string> _codehash = new Dictionary<string, string>();
        private string _countrycodestr;
        private List<string> _states = new List<string>();
        private string _statecodestr;

        private static Countries _instance;
        /// <summary>
        /// The two initialize calls must run before the loaders, because the loaders split the
        /// strings those calls build; otherwise Split would hit a null string, the outer catch
        /// would log it and the lists would stay empty.
        /// </summary>
        private Countries()
        {
            initializeCountryCodeList();
            initializeUSStateList();
            loadCountriesFromResx();
            loadStatesFromResx();
        }

        public static Countries GetCountries()
        {
            // The instance is made on the first call and reused afterwards, so the culture in
            // effect on that first call fixes the names and the US ordering for the rest of the
            // process.
            if (_instance == null) _instance = new Countries();
            return _instance;
        }

        public IList<string> USStateNames
        {
            // No codes are kept for states, so callers get names only, sorted alphabetically.
            get { return _states.AsReadOnly(); }
        }

        public IList<string> Codes
        {
            get
            {
                return _countrycodes.AsReadOnly();
            }
        }

        public IList<string> CountryNames
        {
            get
            {
                return _countries.AsReadOnly();
            }
        }

        public string GetCountryCode(string countryName)
        {
            // Lookup is by exact localized display name with the default case-sensitive comparer;
            // an unknown name gives null, while a null name makes ContainsKey throw.
            if (_codehash.ContainsKey(countryName))
                return _codehash[countryName];
            return null;
        }

        private void loadCountriesFromResx()
        {
            try
            {
                foreach (string code in _countrycodestr.Split(','))
                {
                    // A failure for one code, including a name repeated by two codes, is logged by
                    // the catch below and the loop moves on to the next code.
                    try
                    {
                        // Under en-US the US entry is skipped here and added after sorting, so it
                        // is not sorted among the others; the exact string match means cultures
                        // such as en-GB take the normal path.
                        if (Thread.CurrentThread.CurrentCulture.ToString() == "en-US")
                            if (code == "US")
                                continue;

                        string countryName = UIStrings.GetString(code);
                        _countries.Add(countryName);
                        _countrycodes.Add(code);
                        _codehash.Add(countryName, code);
                    }
                    catch (Exception e)
                    {
                        LogActivity.ReportException("Could not load country string for code '" + code + "'", e);
                    }
                }
                _countries.Sort();

                if (Thread.CurrentThread.CurrentCulture.ToString() == "en-US")
                {
                    string usCode = "US";
                    string usName = UIStrings.US;
                    // Insert at 0 puts the US name above the sorted list, while its code goes to
                    // the end of Codes; for example, under en-US CountryNames[0] is the US name
                    // but Codes[0] is normally AF.
                    _countries.Insert(0, usName);
                    _countrycodes.Add(usCode);
                    _codehash.Add(usName, usCode);
                }
            }
            catch (Exception e)
            {
                LogActivity.ReportException("Country codes are invalid", e);
            }
        }

        private void loadStatesFromResx()
        {
            try
            {
                foreach (string code in _statecodestr.Split(','))
                {
                    try
                    {
                        // Each state code, such as US_AL, is itself the resource key, and only the
                        // resolved name is kept.
                        string stateName = UIStrings.GetString(code);
                        _states.Add(stateName);
                    }
                    catch (Exception e)
                    {
                        LogActivity.ReportException("Could not load state string for code '" + code + "'", e);
                    }
                }
                _states.Sort();
            }
            catch (Exception e)
            {
                LogActivity.ReportException("State codes are invalid", e);
            }
        }

        private void initializeCountryCodeList()
        {
            StringBuilder buff = new StringBuilder();
            // Codes are comma-separated with no spaces, so Split(',') yields bare codes; every
            // later chunk starts with a comma to keep the joins valid.
            buff.Append("US,AF,AL,DZ,AD,AO,AI,AQ,AG,AR,AM,AW,AU,AT,AZ,BS,BH,BD,BB,BY,BE,BZ,BJ,BM,BT,BO,BA,BW,BV,BR,IO,BN,BG,BF,BI,KH");
            buff.Append(",CM,CA,CV,KY,CF,TD,CL,CN,CX,CC,CO,KM,CG,CD,CK,CR,HR,CY,CZ,DK,DJ,DM,DO,EC,EG,SV,GQ,ER,EE,ET,FK,FO,FJ,FI");
            buff.Append(",FR,FX,GF,PF,TF,GA,GM,GE,DE,GH,GI,GR,GL,GD,GP,GT,GN,GW,GY,HT,HM,HN,HK,HU,IS,IN,ID,IQ,IE,IL,IT,CI,JM,JP");
            buff.Append(",JO,KZ,KE,KI,KR,KW,KG,LA,LV,LB,LS,LR,LY,LI,LT,LU,MO,MK,MG,MW,MY,MV,ML,MT,MH,MQ,MR,MU,YT,MX,FM,MD,MC,MN");
            buff.Append(",MS,MA,MZ,MM,NA,NR,NP,NL,AN,NC,NZ,NI,NE,NG,NU,NF,NO,OM,PK,PW,PS,PA,PG,PY,PE,PH,PN,PL,PT,QA,RE,RO,RU,RW,WS");
            buff.Append(",SM,ST,SA,SN,CS,SC,SL,SG,SK,SI,SB,SO,ZA,GS,ES,LK,SH,KN,LC,PM,VC,SR,SJ,SZ,SE,CH,TW,TJ,TZ,TH,TL,TG,TK");
            buff.Append(",TO,TT,TN,TR,TM,TC,TV,UG,UA,AE,GB");
            buff.Append(",UY,UZ,VU,VA,VE,VN,VG,WF,EH,YE,ZM,ZW");
            _countrycodestr = buff.ToString();
        }

        private void initializeUSStateList()
        {
            StringBuilder buff = new StringBuilder();
            // State keys carry a US_ prefix, which keeps them apart from country keys in the same
            // resource lookup, e.g. US_CA versus CA.
            buff.Append("US_AL,US_AK,US_AS,US_AZ,US_AR,US_CA,US_CO,US_CT,US_DE,US_DC,US_FM,US_FL,US_GA,US_GU");
            buff.Append(",US_HI,US_ID,US_IL,US_IN,US_IA,US_KS,US_KY,US_LA,US_ME,US_MH,US_MD,US_MA,US_MI");
            buff.Append(",US_MN,US_MS,US_MO,US_MT,US_NE,US_NV,US_NH,US_NJ,US_NM,US_NY,US_NC,US_ND");
            buff.Append(",US_MP,US_OH,US_OK,US_OR,US_PW,US_PA,US_PR,US_RI,US_SC,US_SD,US_TN,US_TX");
            buff.Append(",US_UT,US_VT,US_VI,US_VA,US_WA,US_WV,US_WI,US_WY");
            _statecodestr = buff.ToString();
        }
    }
}
