/*
 * Lists candidate SQL Server instances and databases for the install wizard, and checks whether a
 * chosen server and database can host the platform being installed or reconfigured. Initialize
 * must run first, because it sets _platformVersion, which every SQL-version rule compares against.
 * VerifySettings then runs a fixed chain of checks: server version, connection, SQL edition, empty
 * or foreign database, and existing-database upgrade rules. After each step it hands the code and
 * LastError to the caller's ErrorHandler, which decides whether to go on. The upgrade rules read
 * static tables of required hotfixes and unsupported database versions, keyed by product install
 * GUID.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Data.Sql;
using System.Linq;
using System.Linq.Expressions;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Windows.Forms;
using AIM_InstallReadinessCheck;
using Alvovio.Installation.Context;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.Helpers;
using Alvovio.Installation.InstallClasses;
using Alvovio.Installation.InstallClasses.PL;
using Alvovio.Installation.InstallClasses.Utils;
using Alvovio.Installation.Logging;
using Alvovio.Installation.ViewModel;
using Alvovio.Installation.WPF;
using Alvovio.Installation.Xml;

namespace Alvovio.Installation.Model
{
    public partial class DBSettingsManager : MarshalByRefObject
    {
        /// <summary>
        /// Result codes shared by every check in this class. VerifySettings passes each code to the
        /// caller's ErrorHandler after every step, kNoErrors included, so handlers see success as
        /// well as failure. Several codes are reused for cases their names do not describe; the
        /// notes on the values below show where. The numbers are explicit, so callers that store or
        /// compare them as integers keep working when values are reordered.
        /// </summary>
        public enum DBSettingsManagerErrors
        {
            /// <summary>
            /// Returned by every check that passes. VerifySettings also hands it to the handler, so
            /// a handler that returns false for kNoErrors stops the chain after a successful step,
            /// and VerifySettings returns kNoErrors early without running the later checks.
            /// </summary>
            kNoErrors = 0,
            /// <summary>
            /// Returned by LoadSQLServerList when an exception reaches its catch. VerifySettings
            /// also returns it when the handler declines a SQL Express warning, in place of
            /// kSQLExpressDetected.
            /// </summary>
            kFailed = 1,
            /// <summary>
            /// SQLValidation returns this only when the detected server type is SQLServer2000 or
            /// Unknown. Every platform version is rejected for these two types.
            /// </summary>
            kUnsupportedSQLVersion = 2,
            /// <summary>
            /// Set when SQLAuth.VerifyConnection or SQLAuth.VerifyDBPermissions fails. LastError
            /// then holds the SQLAuth error text, so the handler can show the server's own reason.
            /// </summary>
            kSQLConnectionFailed = 3,
            /// <summary>
            /// Returned by LoadExisitingDatabaseNames when the connection works but the server
            /// lists zero databases. LastError then carries a message formatted with the server
            /// name.
            /// </summary>
            kNoDatabasesFound = 4,
            /// <summary>
            /// Whatever its name says, every SQL-version-against-platform rule returns this code,
            /// for any platform version. That covers ValidateSQLVersionAgainsPlatformVersion,
            /// SQLValidation's version rules and the IsSQLVersionValid path in
            /// LoadExisitingDatabaseNames. None of these paths assigns LastError, so a handler gets
            /// whatever text an earlier failure left there.
            /// </summary>
            kUnsupportedSQLForPlatformBelow75 = 5,
            kDatabaseNameIsNullorEmpty = 6,
            kDatabaseServerIsNullorEmpty = 7,
            kInvalidInstanceName = 8,
            kInvalidPassword = 9,
            kInvalidPortNumber = 10,
            kInvalidServerName = 11,
            kInvalidUserName = 12,
            kCollationMismatchError = 13,
            kSQLEditionInvalidError = 14,
            /// <summary>
            /// DatabaseVersionsValidation also returns this for an existing database whose NS
            /// version string starts with neither 7 nor 8 and is not EMPTY. In that case LastError
            /// holds the non-supported-database message, not a compatibility-level one.
            /// </summary>
            kUnSupportedSQLCompatibilityLevel = 15,
            /// <summary>
            /// Returned when the platform is 8.5 or later and an existing database reports a
            /// compatibility level below ServerValidationInfo.AcceptableCompatibilityLevel. Only a
            /// warning is logged; LastError is left as it was.
            /// </summary>
            kUnSupportedSQLCompatibilityLevel85 = 16,
            kInvalidUserNameFormat = 17,
            /// <summary>
            /// Returned in two cases. SQLValidation uses it when a new database is requested under
            /// a name that already exists. DatabaseVersionsValidation uses it when an existing
            /// database's NS version starts with 6. LastError carries a different message in each
            /// case.
            /// </summary>
            kDatabaseAlreadyExists = 18,
            /// <summary>
            /// Marks an existing database whose NS version is EMPTY or missing, on platform 7.6 or
            /// later. VerifySettings sets its emptyDB output from this code before asking the
            /// handler, so the flag is reported even when the handler stops the chain.
            /// </summary>
            kDatabseEmpty = 19,
            kDatabase_Existing_Non_Brareza = 20,
            /// <summary>
            /// Returned by both upgrade checks, ValidateDBVersion and ValidateDatabaseHFs.
            /// LastError names either the unsupported database version or the list of missing
            /// hotfixes.
            /// </summary>
            kUpdateDatabase_Existing_Non_Supported = 21,
            /// <summary>
            /// Returned by DbUpgradeValidation when FIPS mode is on and the existing database's NS
            /// version is below 8.0.0.0. LastError is formatted with that version.
            /// </summary>
            kFIPSDBValidationFailed = 22,
            /// <summary>
            /// Raised at most once per VerifySettings run. It comes either from a server name
            /// ending in \SQLEXPRESS, checked up front, or from CheckForSQL2005Express at the end.
            /// The name check sets a flag that skips the second.
            /// </summary>
            kSQLExpressDetected = 23,
        }

        /// <summary>
        /// Callback that VerifySettings invokes after each check with the code and the current
        /// LastError. Returning true lets the chain continue; returning false makes VerifySettings
        /// return at once. It usually returns that code, but returns kFailed for the two Express
        /// warnings. Since it also receives kNoErrors, a handler normally returns true for success
        /// and decides only on real errors.
        /// </summary>
        public delegate bool ErrorHandler(DBSettingsManagerErrors error, string lastError);

        public delegate void SQLServerNameChange(string newServerName);

        /// <summary>
        /// Input bundle for VerifySettings: the connection and database parameters, the handler
        /// that rules on each step, and the on-box upgrade flag. VerifyCurrentSettings fills it
        /// from the wizard's stored config; other callers can fill it directly.
        /// </summary>
        public class SettingsToValidate
        {
            /// <summary>
            /// VerifySettings calls this without a null check at every step, so it must be set
            /// before the bundle is passed in.
            /// </summary>
            internal ErrorHandler _errorProcessor;
            /// <summary>
            /// Copied into ServerValidationInfo.OnBoxUpgradeMode once the connection succeeds.
            /// ValidateDBVersion then builds its message from the product's release name instead of
            /// the requested database name. It stays false when built by VerifyCurrentSettings.
            /// </summary>
            internal bool _forOnBoxUpgrade = false;
            /// <summary>
            /// Created non-null so that nested object initializers, such as the one in
            /// VerifyCurrentSettings, can assign its properties in place. A nested initializer sets
            /// members on the existing object and never creates one. VerifyDatabaseSettings reads
            /// server, authentication, user, password, NS account, database name and timeout from
            /// it.
            /// </summary>
            internal NsConfigureParameters _nsParams = new NsConfigureParameters();
            internal string _sqlNewName = string.Empty;
        }
        /// <summary>
        /// Platform version that every SQL rule and the compatibility-level check are measured
        /// against, set by InitializePlatformVersion. Outside install mode it comes straight from
        /// the installed platform and can be null. LoadExisitingDatabaseNames,
        /// CheckForEmptyOrNonBrarezaDB and most SQLValidation rules test for null before comparing.
        /// </summary>
        private Version _platformVersion;
        /// <summary>
        /// Names from the last successful LoadSQLServerList. The whole list is swapped in each
        /// time, never appended to, so a reload drops servers that are no longer found.
        /// </summary>
        private List<string> _sqlInstances = new List<string>();
        /// <summary>
        /// Database names for the last server LoadExisitingDatabaseNames queried. It is cleared at
        /// the start of each load, so after any failure, such as a connection error, an invalid SQL
        /// version or zero databases, DBInstances is empty.
        /// </summary>
        private readonly List<string> _databaseInstances = new List<string>();

        /// <summary>
        /// Required-hotfix tables keyed by the database's exact NS version. ValidateDatabaseHFs
        /// finds a table with Dictionary lookup, which compares all four version parts. A database
        /// at 8.0.2298.0 uses _HotfixesParkCity, while 8.0.2299.0 or a three-part "8.0.2298"
        /// (revision -1) finds nothing and passes. Each instance builds its own outer dictionary,
        /// but the inner tables are static and shared by every instance.
        /// </summary>
        private readonly Dictionary<Version, Dictionary<Guid, HotFixDefinition>> _databaseHFs = new Dictionary<Version, Dictionary<Guid, HotFixDefinition>>
                                                                                                                {
                                                                                                                    {
                                                                                                                        new Version(7, 5, 1670, 0),
                                                                                                                        _HotfixesOrion
                                                                                                                        },
                                                                                                                    {
                                                                                                                        new Version(7, 5, 3153, 0),
                                                                                                                        _HotfixesAlta
                                                                                                                        },
                                                                                                                    {
                                                                                                                        new Version(7, 6, 1383, 0),
                                                                                                                        _HotfixesSnowBird
                                                                                                                        },
                                                                                                                    {
                                                                                                                        new Version(8, 0, 2298, 0), 
                                                                                                                        _HotfixesParkCity
                                                                                                                        },
                                                                                                                    {
                                                                                                                        new Version(8, 1, 4528, 0),
                                                                                                                        _HotfixesSolitude
                                                                                                                        }
                                                                                                                };

        /// <summary>
        /// Rejection rules for existing database versions, keyed by the install GUID of a product
        /// being installed. ValidateDBVersion tries every rule of every selected product and fails
        /// on the first one that matches and is not waived. Four GUIDs point at the same
        /// _unsupportedForMustang list object, so changing that list changes the rules for all four
        /// products at once.
        /// </summary>
        private readonly Dictionary<Guid, List<UnsupportedDatabaseVersion>> _unsupportedDatabasesForProduct = new Dictionary<Guid, List<UnsupportedDatabaseVersion>>
                                                                                                                {
                                                                                                                    {
                                                                                                                        new Guid("1297EC02-EBC1-4DB5-8E68-7D3DFEB89067"),
                                                                                                                        _unsupportedForAlta
                                                                                                                        },
                                                                                                                    {
                                                                                                                        new Guid("38565394-ACF1-49F6-BBB6-958420920D36"),
                                                                                                                        _unsupportedForSnowBird
                                                                                                                        },
                                                                                                                    {
                                                                                                                        new Guid("6E12C635-4383-41AB-BFE9-BDD6BF475236"),
                                                                                                                        _unsupportedForParkCity
                                                                                                                        },
                                                                                                                    {
                                                                                                                        new Guid("9FD5C5FE-3B0F-44FB-9AF1-08B693CC4724"),
                                                                                                                        _unsupportedForSolitude
                                                                                                                        },
                                                                                                                    {
                                                                                                                        new Guid("FB6B4F24-7F74-4CA4-A3BB-0F6BB6BADFAE"),
                                                                                                                        _unsupportedForRaptor
                                                                                                                        },
                                                                                                                    {
                                                                                                                        new Guid("2162A3A7-3549-473D-8CAB-F8B0A0D88D22"),
                                                                                                                        _unsupportedForMustang
                                                                                                                        },
                                                                                                                    {
                                                                                                                        new Guid("322C90DD-6B82-47CC-B675-BB115047961A"),
                                                                                                                        _unsupportedForMustang
                                                                                                                        },
                                                                                                                    {
                                                                                                                        new Guid("4DA90605-0AF3-4E67-AA18-553D443F1005"),
                                                                                                                        _unsupportedForMustang
                                                                                                                        },
                                                                                                                    {
                                                                                                                        new Guid("505163E4-2D84-4CC7-8D0B-B36FCFBCD7CB"),
                                                                                                                        _unsupportedForMustang
                                                                                                                        },
                                                                                                                    {
                                                                                                                        new Guid("367617E6-F936-4416-A7D3-136ECAA2733F"),
                                                                                                                        _unsupportedForMustangRU4
                                                                                                                        },
                                                                                                                    {
                                                                                                                        new Guid("9A0FA064-9DB6-49C8-9A84-482571710D1B"),
                                                                                                                        _unsupportedForBlackBird
                                                                                                                        },
                                                                                                                    {
                                                                                                                        new Guid("624CE168-617C-4508-A07A-711961F3DFA4"),
                                                                                                                        _unsupportedForBlackBirdRU1
                                                                                                                        },
                                                                                                                    {
                                                                                                                        new Guid("05B21A80-793C-4622-8D47-4B7A51299834"),
                                                                                                                        _unsupportedForBlackBirdRU2
                                                                                                                        },
                                                                                                                    {
                                                                                                                        new Guid("96A920AC-49DC-47FC-8B63-9FC296AB6DFD"),
                                                                                                                        _unsupportedForBlackBirdRU3
                                                                                                                        },
                                                                                                                    {
                                                                                                                        new Guid("3461DDEE-E55F-4EC5-9B61-BC680ECB8BF8"),
                                                                                                                        _unsupportedFor87
                                                                                                                        }
                                                                                                                };

        /// <summary>
        /// Install GUIDs whose presence in the selection makes DatabaseVersionsValidation run
        /// DbUpgradeValidation, through DatabaseValidationIsRequired. It holds the same fifteen
        /// GUIDs as the keys of _unsupportedDatabasesForProduct, in the same order. Adding a GUID
        /// to only one of the two changes either whether the upgrade checks run for a selection or
        /// which rules apply once they do.
        /// </summary>
        private static readonly List<Guid> _upgradablePlatformsList = new List<Guid>
                                                                            {
                                                                                new Guid("1297EC02-EBC1-4DB5-8E68-7D3DFEB89067"),
                                                                                new Guid("38565394-ACF1-49F6-BBB6-958420920D36"),
                                                                                new Guid("6E12C635-4383-41AB-BFE9-BDD6BF475236"),
                                                                                new Guid("9FD5C5FE-3B0F-44FB-9AF1-08B693CC4724"),
                                                                                new Guid("FB6B4F24-7F74-4CA4-A3BB-0F6BB6BADFAE"),
                                                                                new Guid("2162A3A7-3549-473D-8CAB-F8B0A0D88D22"),
                                                                                new Guid("322C90DD-6B82-47CC-B675-BB115047961A"),
                                                                                new Guid("4DA90605-0AF3-4E67-AA18-553D443F1005"),
                                                                                new Guid("505163E4-2D84-4CC7-8D0B-B36FCFBCD7CB"),
                                                                                new Guid("367617E6-F936-4416-A7D3-136ECAA2733F"),
                                                                                new Guid("9A0FA064-9DB6-49C8-9A84-482571710D1B"),
                                                                                new Guid("624CE168-617C-4508-A07A-711961F3DFA4"),
                                                                                new Guid("05B21A80-793C-4622-8D47-4B7A51299834"),
                                                                                new Guid("96A920AC-49DC-47FC-8B63-9FC296AB6DFD"),
                                                                                new Guid("3461DDEE-E55F-4EC5-9B61-BC680ECB8BF8")
                                                                            };

        #region Hotfixes

        /// <summary>
        /// One required hotfix entry. Two optional preconditions say when the hotfix applies:
        /// ExisitingProductCode must be a configured product, and ExisitingMsiProductCode must be a
        /// recorded MSI installation. HotfixGuid is the MSI code whose presence in the database
        /// proves the hotfix is installed. ValidateDatabaseHFs reads all four properties.
        /// </summary>
        private class HotFixDefinition
        {
            public HotFixDefinition()
            {
                // Both preconditions start as Guid.Empty, which ValidateDatabaseHFs reads as "no
                // precondition". Every table entry sets at most one of the two, so the other keeps
                // this empty default and is skipped.
                ExisitingMsiProductCode = Guid.Empty;
                ExisitingProductCode = Guid.Empty;
            }

            /// <summary>
            /// Checked with DBConfiguredProducts.ContainsProduct. Only four entries of
            /// _HotfixesParkCity and two of _HotfixesSolitude set it; in those entries the MSI
            /// precondition stays empty.
            /// </summary>
            internal Guid ExisitingProductCode { get; set; }

            /// <summary>
            /// Checked with DBConfiguredProducts.ContainsMSIInstallation. When empty, the hotfix is
            /// demanded as soon as the product is selected, whatever MSI installations the database
            /// records. The platform entries at the top of each table work this way.
            /// </summary>
            internal Guid ExisitingMsiProductCode { get; set; }

            /// <summary>
            /// ValidateDatabaseHFs treats the requirement as met when the database records an MSI
            /// installation with this code. Several entries share one HotfixGuid, so one installed
            /// hotfix can satisfy two selected product GUIDs.
            /// </summary>
            internal Guid HotfixGuid { get; set; }

            /// <summary>
            /// Becomes one line of the error list, prefixed with a newline and a ❏ mark. Identical
            /// descriptions from two paired GUIDs can both appear if both GUIDs are selected and
            /// the hotfix is missing.
            /// </summary>
            internal string HotfixDescription { get; set; }
        }

        /// <summary>
        /// Table used for a database at NS version 7.5.1670.0, keyed by the install GUID of the
        /// selected product. Its first entry has no precondition, so selecting that product against
        /// such a database always requires the hotfix MSI. The other seven entries apply only when
        /// the named MSI product is already recorded in the database.
        /// </summary>
        private static readonly Dictionary<Guid, HotFixDefinition> _HotfixesOrion = new Dictionary<Guid, HotFixDefinition>
                                                                                        {
                                                                                            {
                                                                                                new Guid("1297EC02-EBC1-4DB5-8E68-7D3DFEB89067")
                                                                                                , new HotFixDefinition
                                                                                                    {
                                                                                                        HotfixDescription = "Alvovio Management Platform 7.5 HF6.",
                                                                                                        ExisitingMsiProductCode = Guid.Empty,
                                                                                                        HotfixGuid = new Guid("{1dabd8e8-cdc7-4672-85f2-647ea7adc17a}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("09324D66-60C3-4FEB-8D4C-13060C3F7AC0")
                                                                                                , new HotFixDefinition
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza Deployment Solution 7.5 HF6.",
                                                                                                        ExisitingMsiProductCode = new Guid("{f2fcc8e9-fbda-445d-ba88-e4c992aa570a}"),
                                                                                                        HotfixGuid = new Guid("{932bb169-8483-4516-8bd7-bd3466ebba31}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("7DA45021-F7E5-4582-9082-13F126441654")
                                                                                                , new HotFixDefinition
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza Inventory Solution 7.5 HF5.",
                                                                                                        ExisitingMsiProductCode = new Guid("{f15891ca-17c8-4720-8519-d5f4400bd121}"),
                                                                                                        HotfixGuid = new Guid("{4c6fd127-4df1-4770-bbcc-38c5012be9a9}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("7DDF22E4-7E81-4ACE-8BE4-BB21AA387ADB")
                                                                                                , new HotFixDefinition
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza Software Management Solution 7.5 HF4.",
                                                                                                        ExisitingMsiProductCode = new Guid("{6e7a9331-fdba-43ed-b45f-599087c33ace}"),
                                                                                                        HotfixGuid = new Guid("{9db4f81f-5378-4fea-86f9-7c756133353f}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("FC0202A5-3653-4ADB-BFA4-5879D0B3A1B8")
                                                                                                , new HotFixDefinition
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza Patch Management Solution 7.5 HF3.",
                                                                                                        ExisitingMsiProductCode = new Guid("{6f32d9a4-efc1-44f4-ac5f-fadfdd769e89}"),
                                                                                                        HotfixGuid = new Guid("{ee86519e-f76d-49e4-8097-316189879f44}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("DDD1D599-7BE2-4A50-AE6A-6FE3F537A1BF")
                                                                                                , new HotFixDefinition
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza Monitor Pack for Servers 7.5 HF3.",
                                                                                                        ExisitingMsiProductCode = new Guid("{b6129d96-76a2-4b95-b458-6f887d653228}"),
                                                                                                        HotfixGuid = new Guid("{17eb98fd-c583-4913-b5db-02112d66f7ad}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("90BBCCBC-D778-4553-AC07-19EB99B93F60")
                                                                                                , new HotFixDefinition
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza CMDB solution 7.5 HF3.",
                                                                                                        ExisitingMsiProductCode = new Guid("{5bd69f68-2561-4657-be14-6e1485568e00}"),
                                                                                                        HotfixGuid = new Guid("{5493d89b-0be8-4f29-bcfb-25a89bfd5553}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("09F6EFEA-69A7-4628-A058-55121A1A99D7")
                                                                                                , new HotFixDefinition
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza Virtual machine management 7.5 HF3.",
                                                                                                        ExisitingMsiProductCode = new Guid("{febcba9e-45c9-4003-b8a0-415f21762eeb}"),
                                                                                                        HotfixGuid = new Guid("{cc383633-9285-4f69-9c53-d340c1d2760a}")
                                                                                                    }
                                                                                                    }
                                                                                        };

        /// <summary>
        /// Table for NS version 7.5.3153.0. Its keys come in pairs of GUIDs with identical
        /// definitions, so either GUID of a pair demands the same hotfix. The first pair has no MSI
        /// precondition; the other three pairs each require a recorded MSI product before the
        /// hotfix is checked.
        /// </summary>
        private static readonly Dictionary<Guid, HotFixDefinition> _HotfixesAlta = new Dictionary<Guid, HotFixDefinition>
                                                                                        {
                                                                                            {
                                                                                                new Guid("38565394-ACF1-49F6-BBB6-958420920D36")
                                                                                                , new HotFixDefinition
                                                                                                    {
                                                                                                        HotfixDescription = "Alvovio Management Platform 7.5 SP1 HF5.",
                                                                                                        ExisitingMsiProductCode = Guid.Empty,
                                                                                                        HotfixGuid = new Guid("{5f3a9c18-706a-4ade-98fe-0f783e3ee00b}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("6E12C635-4383-41AB-BFE9-BDD6BF475236")
                                                                                                , new HotFixDefinition
                                                                                                    {
                                                                                                        HotfixDescription = "Alvovio Management Platform 7.5 SP1 HF5.",
                                                                                                        ExisitingMsiProductCode = Guid.Empty,
                                                                                                        HotfixGuid = new Guid("{5f3a9c18-706a-4ade-98fe-0f783e3ee00b}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("939AAE26-F935-4126-9D17-1155791978B3")
                                                                                                , new HotFixDefinition
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza Deployment Solution 7.5 SP1 HF5.",
                                                                                                        ExisitingMsiProductCode = new Guid("{f8be8e49-11e2-4622-ada7-e83c82b3c8f9}"),
                                                                                                        HotfixGuid = new Guid("{aa2ca898-a0b1-45aa-a996-a6e7844f7fca}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("9C521D2E-B1D2-4F64-9A7B-8D70D3253E82")
                                                                                                , new HotFixDefinition
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza Deployment Solution 7.5 SP1 HF5.",
                                                                                                        ExisitingMsiProductCode = new Guid("{f8be8e49-11e2-4622-ada7-e83c82b3c8f9}"),
                                                                                                        HotfixGuid = new Guid("{aa2ca898-a0b1-45aa-a996-a6e7844f7fca}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("A2A5C311-D573-4250-B2BA-8F167E089DEA")
                                                                                                , new HotFixDefinition
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza Inventory Solution 7.5 SP1 HF5.",
                                                                                                        ExisitingMsiProductCode = new Guid("{4f6dbda4-2d14-4643-8f39-8ac6bddc562e}"),
                                                                                                        HotfixGuid = new Guid("{7a59dd8e-9510-4b4f-b60d-981b53a4e07d}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("4B0C618D-502C-415F-B6BD-40D892F062D1")
                                                                                                , new HotFixDefinition
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza Inventory Solution 7.5 SP1 HF5.",
                                                                                                        ExisitingMsiProductCode = new Guid("{4f6dbda4-2d14-4643-8f39-8ac6bddc562e}"),
                                                                                                        HotfixGuid = new Guid("{7a59dd8e-9510-4b4f-b60d-981b53a4e07d}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("DBDD900F-8107-4243-83AC-47CBE44FD769")
                                                                                                , new HotFixDefinition()
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza Software Management Solution 7.5 SP1 HF5.",
                                                                                                        ExisitingMsiProductCode = new Guid("{c3bfe159-b2a9-49d4-885e-202eb0daa98b}"),
                                                                                                        HotfixGuid = new Guid("{593448f8-7b15-4f76-9f90-4d7d30e5fefe}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("A226F801-FBF8-4C89-8016-EC015A744708")
                                                                                                , new HotFixDefinition
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza Software Management Solution 7.5 SP1 HF5.",
                                                                                                        ExisitingMsiProductCode = new Guid("{c3bfe159-b2a9-49d4-885e-202eb0daa98b}"),
                                                                                                        HotfixGuid = new Guid("{593448f8-7b15-4f76-9f90-4d7d30e5fefe}")
                                                                                                    }
                                                                                                    }
                                                                                        };

        /// <summary>
        /// Table for NS version 7.6.1383.0, built the same way: consecutive pairs of GUIDs share
        /// one hotfix. Some keys also appear in the 7.5.3153.0 or 8.0 tables with different
        /// hotfixes. That does not clash, because ValidateDatabaseHFs reads only the one table
        /// whose key equals the database version.
        /// </summary>
        private static readonly Dictionary<Guid, HotFixDefinition> _HotfixesSnowBird = new Dictionary<Guid, HotFixDefinition>
                                                                                        {
                                                                                            {
                                                                                                new Guid("6E12C635-4383-41AB-BFE9-BDD6BF475236")
                                                                                                , new HotFixDefinition()
                                                                                                    {
                                                                                                        HotfixDescription = "Alvovio Management Platform 7.6 HF7.",
                                                                                                        ExisitingMsiProductCode = Guid.Empty,
                                                                                                        HotfixGuid = new Guid("{e69180e9-c871-49ad-aa93-3f8821282b6c}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("9FD5C5FE-3B0F-44FB-9AF1-08B693CC4724")
                                                                                                , new HotFixDefinition()
                                                                                                    {
                                                                                                        HotfixDescription = "Alvovio Management Platform 7.6 HF7.",
                                                                                                        ExisitingMsiProductCode = Guid.Empty,
                                                                                                        HotfixGuid = new Guid("{e69180e9-c871-49ad-aa93-3f8821282b6c}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("9C521D2E-B1D2-4F64-9A7B-8D70D3253E82")
                                                                                                , new HotFixDefinition()
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza Deployment Solution 7.6 HF7.",
                                                                                                        ExisitingMsiProductCode = new Guid("{11a27d9c-8c36-4627-9490-79ffcd6bb8dd}"),
                                                                                                        HotfixGuid = new Guid("{58d26d8c-96b9-41f3-a710-845cdcb46395}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("E7CB753A-846C-4771-8BFB-3D4A8F836414")
                                                                                                , new HotFixDefinition()
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza Deployment Solution 7.6 HF7.",
                                                                                                        ExisitingMsiProductCode = new Guid("{11a27d9c-8c36-4627-9490-79ffcd6bb8dd}"),
                                                                                                        HotfixGuid = new Guid("{58d26d8c-96b9-41f3-a710-845cdcb46395}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("4B0C618D-502C-415F-B6BD-40D892F062D1")
                                                                                                , new HotFixDefinition()
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza Inventory Solution 7.6 HF7.",
                                                                                                        ExisitingMsiProductCode = new Guid("{1ffe475e-4ef1-4767-a381-eb7006729e54}"),
                                                                                                        HotfixGuid = new Guid("{625036ef-be3b-4ef5-b4de-469b798c8c48}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("77588444-E2A5-4744-84B0-CEDACCCC8B98")
                                                                                                , new HotFixDefinition()
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza Inventory Solution 7.6 HF7.",
                                                                                                        ExisitingMsiProductCode = new Guid("{1ffe475e-4ef1-4767-a381-eb7006729e54}"),
                                                                                                        HotfixGuid = new Guid("{625036ef-be3b-4ef5-b4de-469b798c8c48}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("A226F801-FBF8-4C89-8016-EC015A744708")
                                                                                                , new HotFixDefinition()
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza Software Management Solution 7.6 HF7.",
                                                                                                        ExisitingMsiProductCode = new Guid("{d924e6c1-d349-4589-92f9-14fd05d87def}"),
                                                                                                        HotfixGuid = new Guid("{cdffdb74-4256-4ffd-ab10-c2d7dadd629f}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("863BE4B1-BAB4-4D1B-A880-4FA2DE7B3E1B")
                                                                                                , new HotFixDefinition()
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza Software Management Solution 7.6 HF7.",
                                                                                                        ExisitingMsiProductCode = new Guid("{d924e6c1-d349-4589-92f9-14fd05d87def}"),
                                                                                                        HotfixGuid = new Guid("{cdffdb74-4256-4ffd-ab10-c2d7dadd629f}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("D15ADE40-603F-4BC3-A636-A2ADE43D83AB")
                                                                                                , new HotFixDefinition()
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza CMDB Solution 7.6 HF7.",
                                                                                                        ExisitingMsiProductCode = new Guid("{e2869ba1-f2ef-457b-affd-c569c286a018}"),
                                                                                                        HotfixGuid = new Guid("{55ff39d8-ede3-41b9-b721-3458bedd7365}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("831C7C48-4258-47CE-A18B-0E52226813F1")
                                                                                                , new HotFixDefinition()
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza CMDB Solution 7.6 HF7.",
                                                                                                        ExisitingMsiProductCode = new Guid("{e2869ba1-f2ef-457b-affd-c569c286a018}"),
                                                                                                        HotfixGuid = new Guid("{55ff39d8-ede3-41b9-b721-3458bedd7365}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("F97554FC-29D8-43D1-A922-92661B333B11")
                                                                                                , new HotFixDefinition()
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza Virtual Machine Management 7.6 HF4.",
                                                                                                        ExisitingMsiProductCode = new Guid("{6d01cacc-16f6-4521-8987-ffcfbb2d9fc1}"),
                                                                                                        HotfixGuid = new Guid("{8b0d41da-5f1a-4cde-b07a-22e418561197}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("333DF05E-6185-41A5-9808-0FFA6D443A0B")
                                                                                                , new HotFixDefinition()
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza Virtual Machine Management 7.6 HF4.",
                                                                                                        ExisitingMsiProductCode = new Guid("{6d01cacc-16f6-4521-8987-ffcfbb2d9fc1}"),
                                                                                                        HotfixGuid = new Guid("{8b0d41da-5f1a-4cde-b07a-22e418561197}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("B76FC15F-E401-4C7A-A803-8956FB8E4579")
                                                                                                , new HotFixDefinition
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza Patch Management Solution 7.6 HF7.",
                                                                                                        ExisitingMsiProductCode = new Guid("{170c56a8-bcea-4711-acb3-04730af9bca0}"),
                                                                                                        HotfixGuid = new Guid("{79412de8-a263-407e-ad3e-7f03780cd06f}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("657CA72A-3A63-4E81-8E1A-8EC30A11C29D")
                                                                                                , new HotFixDefinition
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza Patch Management Solution 7.6 HF7.",
                                                                                                        ExisitingMsiProductCode = new Guid("{170c56a8-bcea-4711-acb3-04730af9bca0}"),
                                                                                                        HotfixGuid = new Guid("{79412de8-a263-407e-ad3e-7f03780cd06f}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("C692C033-9D43-4338-BCB6-BB580FA8E0BD")
                                                                                                , new HotFixDefinition
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza Asset Management Solution 7.6 HF7.",
                                                                                                        ExisitingMsiProductCode = new Guid("{0de9c31d-cf14-40a1-81f1-1c99929b4bec}"),
                                                                                                        HotfixGuid = new Guid("{636f03e4-42fc-4663-87d3-cec60fa50c60}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("40D8446C-A39B-402D-AD75-FACFC899FC5C")
                                                                                                , new HotFixDefinition
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza Asset Management Solution 7.6 HF7.",
                                                                                                        ExisitingMsiProductCode = new Guid("{0de9c31d-cf14-40a1-81f1-1c99929b4bec}"),
                                                                                                        HotfixGuid = new Guid("{636f03e4-42fc-4663-87d3-cec60fa50c60}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("5EA5225A-68F7-4B59-A835-B09E33D86370")
                                                                                                , new HotFixDefinition()
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza Inventory Pack for Servers 7.6 HF7.",
                                                                                                        ExisitingMsiProductCode = new Guid("{9bb6007b-297f-4a84-9960-51e96108c834}"),
                                                                                                        HotfixGuid = new Guid("{e406a122-1cab-48fe-9a27-251cd796d5d1}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("5652A074-1A32-478E-BACA-B199F7BA7476")
                                                                                                , new HotFixDefinition()
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza Inventory Pack for Servers 7.6 HF7.",
                                                                                                        ExisitingMsiProductCode = new Guid("{9bb6007b-297f-4a84-9960-51e96108c834}"),
                                                                                                        HotfixGuid = new Guid("{e406a122-1cab-48fe-9a27-251cd796d5d1}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("A5908A62-6B4E-438B-9BF9-08B832B9C6CC")
                                                                                                , new HotFixDefinition()
                                                                                                    {
                                                                                                        HotfixDescription = "ITMS Management Views 7.6 HF7.",
                                                                                                        ExisitingMsiProductCode = new Guid("{ad9a5289-0032-40f3-8ac1-f872e32bbabd}"),
                                                                                                        HotfixGuid = new Guid("{9fde74d1-3149-4dbc-bd5b-c44c94f353e9}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("60AD567B-55DA-49FD-B915-E68B3C786581")
                                                                                                , new HotFixDefinition()
                                                                                                    {
                                                                                                        HotfixDescription = "ITMS Management Views 7.6 HF7.",
                                                                                                        ExisitingMsiProductCode = new Guid("{ad9a5289-0032-40f3-8ac1-f872e32bbabd}"),
                                                                                                        HotfixGuid = new Guid("{9fde74d1-3149-4dbc-bd5b-c44c94f353e9}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("75E7F908-4D60-402C-94CA-B3A3BDD4BD77")
                                                                                                , new HotFixDefinition()
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza Monitor Pack for Servers 7.6 HF6.",
                                                                                                        ExisitingMsiProductCode = new Guid("{2f716c65-8b59-42bd-96cf-a351eba14c4e}"),
                                                                                                        HotfixGuid = new Guid("{0758b9d2-11ee-48dd-a362-f75f16eb39e5}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("A24B0F5B-0DDE-42F2-B6F3-793CD18B2A05")
                                                                                                , new HotFixDefinition()
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza Monitor Pack for Servers 7.6 HF6.",
                                                                                                        ExisitingMsiProductCode = new Guid("{2f716c65-8b59-42bd-96cf-a351eba14c4e}"),
                                                                                                        HotfixGuid = new Guid("{0758b9d2-11ee-48dd-a362-f75f16eb39e5}")
                                                                                                    }
                                                                                                    }
                                                                                        };

        /// <summary>
        /// Table for NS version 8.0.2298.0. Four entries set ExisitingProductCode instead of
        /// ExisitingMsiProductCode, so for them the precondition is a configured product rather
        /// than an MSI installation. Several MSI codes here are written without braces; the Guid
        /// constructor accepts both forms and yields equal values.
        /// </summary>
        private static readonly Dictionary<Guid, HotFixDefinition> _HotfixesParkCity = new Dictionary<Guid, HotFixDefinition>
                                                                                        {
                                                                                            {
                                                                                                new Guid("9FD5C5FE-3B0F-44FB-9AF1-08B693CC4724")
                                                                                                , new HotFixDefinition
                                                                                                    {
                                                                                                        HotfixDescription = "Alvovio Management Platform 8.0 HF6.",
                                                                                                        ExisitingMsiProductCode = Guid.Empty,
                                                                                                        HotfixGuid = new Guid("{BC4E05B9-5AF9-4214-AA2B-45ECE7867040}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("FB6B4F24-7F74-4CA4-A3BB-0F6BB6BADFAE")
                                                                                                , new HotFixDefinition
                                                                                                    {
                                                                                                        HotfixDescription = "Alvovio Management Platform 8.0 HF6.",
                                                                                                        ExisitingMsiProductCode = Guid.Empty,
                                                                                                        HotfixGuid = new Guid("{BC4E05B9-5AF9-4214-AA2B-45ECE7867040}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("40D8446C-A39B-402D-AD75-FACFC899FC5C")
                                                                                                , new HotFixDefinition
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza Asset Management Solution 8.0 HF5.",
                                                                                                        ExisitingMsiProductCode = new Guid("711ac3c7-9b55-4c41-967a-8d3d7a3560ea"),
                                                                                                        HotfixGuid = new Guid("{D8606A82-81A7-4318-9D68-C011FEEAA730}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("F0C11C23-B393-4FFC-AB05-D3D16468E2B4")
                                                                                                , new HotFixDefinition
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza Asset Management Solution 8.0 HF5.",
                                                                                                        ExisitingMsiProductCode = new Guid("711ac3c7-9b55-4c41-967a-8d3d7a3560ea"),
                                                                                                        HotfixGuid = new Guid("{D8606A82-81A7-4318-9D68-C011FEEAA730}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("831C7C48-4258-47CE-A18B-0E52226813F1")
                                                                                                , new HotFixDefinition
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza CMDB Solution 8.0 HF5.",
                                                                                                        ExisitingMsiProductCode = new Guid("9b7613e1-29bd-4cc9-b47e-7a941928334b"),
                                                                                                        HotfixGuid = new Guid("{74ef534d-29ef-404c-9c9a-75289ff12fd9}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("DDBFA8AB-6C85-43E5-A3FE-38CD8BCAC078")
                                                                                                , new HotFixDefinition
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza CMDB Solution 8.0 HF5.",
                                                                                                        ExisitingMsiProductCode = new Guid("9b7613e1-29bd-4cc9-b47e-7a941928334b"),
                                                                                                        HotfixGuid = new Guid("{74ef534d-29ef-404c-9c9a-75289ff12fd9}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("E7CB753A-846C-4771-8BFB-3D4A8F836414")
                                                                                                , new HotFixDefinition
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza Deployment Solution 8.0 HF6.",
                                                                                                        ExisitingMsiProductCode = new Guid("aa65bf70-2403-4a6b-99dd-965f88961f26"),
                                                                                                        HotfixGuid = new Guid("{f87525eb-84a9-4313-82bf-e92798246a6f}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("90FAB62B-BF72-45CF-934A-42F47912341D")
                                                                                                , new HotFixDefinition
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza Deployment Solution 8.0 HF6.",
                                                                                                        ExisitingMsiProductCode = new Guid("aa65bf70-2403-4a6b-99dd-965f88961f26"),
                                                                                                        HotfixGuid = new Guid("{f87525eb-84a9-4313-82bf-e92798246a6f}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("5652A074-1A32-478E-BACA-B199F7BA7476")
                                                                                                , new HotFixDefinition()
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza Inventory Pack for Servers 8.0 HF5.",
                                                                                                        ExisitingMsiProductCode = new Guid("ceeb90a1-7024-49dc-a527-94540fcca60b"),
                                                                                                        HotfixGuid = new Guid("{2bd73950-3ccf-48d9-b592-b36839b08486}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("826B1680-43E2-453A-9194-125371F1D62D")
                                                                                                , new HotFixDefinition()
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza Inventory Pack for Servers 8.0 HF5.",
                                                                                                        ExisitingMsiProductCode = new Guid("ceeb90a1-7024-49dc-a527-94540fcca60b"),
                                                                                                        HotfixGuid = new Guid("{2bd73950-3ccf-48d9-b592-b36839b08486}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("77588444-E2A5-4744-84B0-CEDACCCC8B98")
                                                                                                , new HotFixDefinition()
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza Inventory Solution 8.0 HF5.",
                                                                                                        ExisitingMsiProductCode = new Guid("37525987-b58e-4be1-a900-29943b276307"),
                                                                                                        HotfixGuid = new Guid("{1f04a87e-59c4-494d-a025-f8a2d5420164}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("708D7DE7-2893-4CE6-A0FB-3515F6293EB2")
                                                                                                , new HotFixDefinition()
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza Inventory Solution 8.0 HF5.",
                                                                                                        ExisitingMsiProductCode = new Guid("37525987-b58e-4be1-a900-29943b276307"),
                                                                                                        HotfixGuid = new Guid("{1f04a87e-59c4-494d-a025-f8a2d5420164}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("A24B0F5B-0DDE-42F2-B6F3-793CD18B2A05")
                                                                                                , new HotFixDefinition
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza Monitor Pack for Servers 8.0 HF5.",
                                                                                                        ExisitingProductCode = new Guid("ADDA365D-971C-43EB-BD36-2EBDBA77A45A"),
                                                                                                        HotfixGuid = new Guid("{ca794d3d-e67e-4cc6-8d03-2496ebed1cd7}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("BDC764E9-E582-427A-A2E7-99499FFBF08C")
                                                                                                , new HotFixDefinition
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza Monitor Pack for Servers 8.0 HF5.",
                                                                                                        ExisitingProductCode = new Guid("ADDA365D-971C-43EB-BD36-2EBDBA77A45A"),
                                                                                                        HotfixGuid = new Guid("{ca794d3d-e67e-4cc6-8d03-2496ebed1cd7}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("BE32477C-694E-4B41-A74B-F7974E8677E5")
                                                                                                , new HotFixDefinition
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza Monitor Solution 8.0 HF5.",
                                                                                                        ExisitingProductCode = new Guid("FDBE62D3-5CCD-4D2B-B814-B702695A4452"),
                                                                                                        HotfixGuid = new Guid("{ea768f4c-db0b-4fcd-87ae-a3e9b5822f5a}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("2E50FCF1-CA65-4A6F-AE27-079D6F2F0FC3")
                                                                                                , new HotFixDefinition
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza Monitor Solution 8.0 HF5.",
                                                                                                        ExisitingProductCode = new Guid("FDBE62D3-5CCD-4D2B-B814-B702695A4452"),
                                                                                                        HotfixGuid = new Guid("{ea768f4c-db0b-4fcd-87ae-a3e9b5822f5a}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("657CA72A-3A63-4E81-8E1A-8EC30A11C29D")
                                                                                                , new HotFixDefinition
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza Patch Management Solution 8.0 HF6.",
                                                                                                        ExisitingMsiProductCode = new Guid("198bb2c9-c9e9-4da4-bfad-96efd41f266b"),
                                                                                                        HotfixGuid = new Guid("{55de79e1-73bd-4434-9f72-1e213b9843d1}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("245A1063-B46B-4F33-B8FD-9E9EE7024AEC")
                                                                                                , new HotFixDefinition
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza Patch Management Solution 8.0 HF6.",
                                                                                                        ExisitingMsiProductCode = new Guid("198bb2c9-c9e9-4da4-bfad-96efd41f266b"),
                                                                                                        HotfixGuid = new Guid("{55de79e1-73bd-4434-9f72-1e213b9843d1}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("863BE4B1-BAB4-4D1B-A880-4FA2DE7B3E1B")
                                                                                                , new HotFixDefinition
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza Software Management Solution 8.0 HF6.",
                                                                                                        ExisitingMsiProductCode = new Guid("2dfc559c-0666-401b-81c8-300af7004ef8"),
                                                                                                        HotfixGuid = new Guid("{2d52caca-95a7-421a-b20f-a00a1070189c}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("627638CF-65DF-40DC-BE3A-592D10A178B8")
                                                                                                , new HotFixDefinition
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza Software Management Solution 8.0 HF6.",
                                                                                                        ExisitingMsiProductCode = new Guid("2dfc559c-0666-401b-81c8-300af7004ef8"),
                                                                                                        HotfixGuid = new Guid("{2d52caca-95a7-421a-b20f-a00a1070189c}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("333DF05E-6185-41A5-9808-0FFA6D443A0B")
                                                                                                , new HotFixDefinition
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza Virtual Machine Management 8.0 HF5.",
                                                                                                        ExisitingMsiProductCode = new Guid("2132b6e8-5bdd-485d-a7e1-d797aa0e3e51"),
                                                                                                        HotfixGuid = new Guid("{e6d8f77a-44da-4dc0-81e6-e9f67e116b9f}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("0D0A50AC-A193-465E-A88F-8FA7C4F84083")
                                                                                                , new HotFixDefinition
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza Virtual Machine Management 8.0 HF5.",
                                                                                                        ExisitingMsiProductCode = new Guid("2132b6e8-5bdd-485d-a7e1-d797aa0e3e51"),
                                                                                                        HotfixGuid = new Guid("{e6d8f77a-44da-4dc0-81e6-e9f67e116b9f}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("60AD567B-55DA-49FD-B915-E68B3C786581")
                                                                                                , new HotFixDefinition
                                                                                                    {
                                                                                                        HotfixDescription = "ITMS Management Views 8.0 HF5.",
                                                                                                        ExisitingMsiProductCode = new Guid("067a52fa-b422-4667-a58e-d0e6e2deff1b"),
                                                                                                        HotfixGuid = new Guid("{5259463e-5b33-43d0-8157-24f39896d893}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("035E7E0A-5F72-4DB3-B903-C89AC56D0004")
                                                                                                , new HotFixDefinition
                                                                                                    {
                                                                                                        HotfixDescription = "ITMS Management Views 8.0 HF5.",
                                                                                                        ExisitingMsiProductCode = new Guid("067a52fa-b422-4667-a58e-d0e6e2deff1b"),
                                                                                                        HotfixGuid = new Guid("{5259463e-5b33-43d0-8157-24f39896d893}")
                                                                                                    }
                                                                                                    }
                                                                                        };

        /// <summary>
        /// Table for NS version 8.1.4528.0, one entry per GUID. Its first entry's HotfixGuid is
        /// also the _requiredPackage of the exact-_solitudeVersion rules in
        /// _unsupportedForBlackBird and _unsupportedForMustangRU4. One recorded hotfix therefore
        /// both lifts that rejection rule and satisfies this table for that product.
        /// </summary>
        private static readonly Dictionary<Guid, HotFixDefinition> _HotfixesSolitude = new Dictionary<Guid, HotFixDefinition>()
                                                                                        {
                                                                                            {
                                                                                                new Guid("FB6B4F24-7F74-4CA4-A3BB-0F6BB6BADFAE")
                                                                                                , new HotFixDefinition
                                                                                                    {
                                                                                                        HotfixDescription = "Alvovio Management Platform 8.1 RU7.",
                                                                                                        ExisitingMsiProductCode = Guid.Empty,
                                                                                                        HotfixGuid = new Guid("{7651358F-E2CF-4126-B05A-B959961CCEA7}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("F0C11C23-B393-4FFC-AB05-D3D16468E2B4")
                                                                                                , new HotFixDefinition
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza Asset Management Solution 8.1 RU5.",
                                                                                                        ExisitingMsiProductCode = new Guid("832571B0-04B9-4A8F-8936-E6E988DDFD2E"),
                                                                                                        HotfixGuid = new Guid("{504D7B09-C0C9-4CF7-9207-6B86DDC5CD49}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("DDBFA8AB-6C85-43E5-A3FE-38CD8BCAC078")
                                                                                                , new HotFixDefinition
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza CMDB Solution 8.1 RU5.",
                                                                                                        ExisitingMsiProductCode = new Guid("AD33F040-1381-41BF-94C9-EC96803955AA"),
                                                                                                        HotfixGuid = new Guid("{5FB1EFA8-6843-4CB1-AB00-F182777489F3}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("90FAB62B-BF72-45CF-934A-42F47912341D")
                                                                                                , new HotFixDefinition
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza Deployment Solution 8.1 RU7.",
                                                                                                        ExisitingMsiProductCode = new Guid("371F553C-35A2-499F-9841-AB2B46D4A92A"),
                                                                                                        HotfixGuid = new Guid("{B71630DD-A085-48B0-BD1B-0B9983F6D77B}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("826B1680-43E2-453A-9194-125371F1D62D")
                                                                                                , new HotFixDefinition
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza Inventory Pack for Servers 8.1 RU6.",
                                                                                                        ExisitingMsiProductCode = new Guid("DD805FA3-27EE-4498-A4A7-E65215FF6708"),
                                                                                                        HotfixGuid = new Guid("{9F434D4E-0421-4614-BF41-837C859CC78B}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("708D7DE7-2893-4CE6-A0FB-3515F6293EB2")
                                                                                                , new HotFixDefinition
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza Inventory Solution 8.1 RU7.",
                                                                                                        ExisitingMsiProductCode = new Guid("F939B7A5-06D4-4CDD-A5E2-E496A48E8827"),
                                                                                                        HotfixGuid = new Guid("{82EF449A-5665-4D5A-9582-E63D4B022581}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("BDC764E9-E582-427A-A2E7-99499FFBF08C")
                                                                                                , new HotFixDefinition
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza Monitor Pack for Servers 8.1 RU1.",
                                                                                                        ExisitingProductCode = new Guid("2859FC2B-5FD3-43DB-B82D-07CC2BD19A07"),
                                                                                                        HotfixGuid = new Guid("{85341305-E5DD-4AE8-B5D9-9E71B4529BE1}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("2E50FCF1-CA65-4A6F-AE27-079D6F2F0FC3")
                                                                                                , new HotFixDefinition
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza Monitor Solution for Servers 8.1 RU6.",
                                                                                                        ExisitingProductCode = new Guid("A36ABA6D-D1DC-421A-8C69-7731D5CFF9A3"),
                                                                                                        HotfixGuid = new Guid("{77F14948-4876-4F08-94C6-D30C72B7E454}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("245A1063-B46B-4F33-B8FD-9E9EE7024AEC")
                                                                                                , new HotFixDefinition
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza Patch Management Solution 8.1 RU7.",
                                                                                                        ExisitingMsiProductCode = new Guid("C7F82643-F19C-4CD3-B9FF-E9844F993293"),
                                                                                                        HotfixGuid = new Guid("{A954E35F-B4DE-4C30-9B38-CCFA46FAB803}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("627638CF-65DF-40DC-BE3A-592D10A178B8")
                                                                                                , new HotFixDefinition
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza Software Management Solution 8.1 RU7.",
                                                                                                        ExisitingMsiProductCode = new Guid("2A4BF369-86AE-4BFF-8BE2-935783B38B07"),
                                                                                                        HotfixGuid = new Guid("{3C27DDF7-510B-4C95-ADF7-C216927FD310}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("0D0A50AC-A193-465E-A88F-8FA7C4F84083")
                                                                                                , new HotFixDefinition
                                                                                                    {
                                                                                                        HotfixDescription = "Brareza Virtual Machine Management 8.1 RU7.",
                                                                                                        ExisitingMsiProductCode = new Guid("60FADE07-7E4C-471F-86B7-446CE1C2CA75"),
                                                                                                        HotfixGuid = new Guid("{AB550F91-5D30-4199-9956-5B70F54E49F1}")
                                                                                                    }
                                                                                                    },
                                                                                            {
                                                                                                new Guid("035E7E0A-5F72-4DB3-B903-C89AC56D0004")
                                                                                                , new HotFixDefinition
                                                                                                    {
                                                                                                        HotfixDescription = "ITMS Management Views 8.1 RU7.",
                                                                                                        ExisitingMsiProductCode = new Guid("62114A85-8D16-41DD-91AB-5FE127A68DEE"),
                                                                                                        HotfixGuid = new Guid("{7AE0B3D4-F3A9-4716-8751-2088F277358D}")
                                                                                                    }
                                                                                                    },
                                                                                        };
        #endregion

        /// <summary>
        /// One rejection rule: a predicate on the database NS version, an optional package that
        /// waives the rule when the database records it as an MSI installation, and message text. A
        /// list of these per product GUID forms the entries of _unsupportedDatabasesForProduct.
        /// </summary>
        private class UnsupportedDatabaseVersion
        {
            /// <summary>
            /// Each predicate is a lambda that reads the static Version fields when it is called,
            /// not when the list is built. That is why the lists can sit above or below those
            /// fields in the source without seeing null values during static initialization.
            /// </summary>
            internal Predicate<Version> _fnCheckVersion;

            /// <summary>
            /// Guid.Empty means the rule cannot be waived. Any other GUID lets ValidateDBVersion
            /// pass the version when NsConfiguredPackages.ContainsMSIInstallation reports that GUID
            /// for the database.
            /// </summary>
            internal Guid _requiredPackage;

            /// <summary>
            /// Resource text shown as the message detail off the on-box path. On the on-box path it
            /// is only the fallback name, used when the product has neither ReleaseName nor
            /// ReleaseShortName.
            /// </summary>
            internal string _error;
        }

        /// <summary>
        /// Bounds and exact matches for the rule predicates and DbUpgradeValidation. All are
        /// four-part, so comparisons use every part: 7.1.8400.0 equals _minSMPVersion and
        /// 7.1.8401.0 is above it. A three-part "7.1.8400" string parses with revision -1 and
        /// counts as below it, so it falls into the less-than rules instead of the exact-match
        /// ones.
        /// </summary>
        private static readonly Version _minSMPVersion = new Version(7, 1, 8400, 0);
        private static readonly Version _minOrionVersion = new Version(7, 5, 1670, 0);
        private static readonly Version _parkCityVersion = new Version(8, 0, 0, 0);
        private static readonly Version _minSMPVersion75 = new Version(7, 5, 3153, 0);
        private static readonly Version _altaVersion = new Version(7, 6, 1383, 0);       
        private static readonly Version _raptorVersion = new Version(8, 5, 3073, 0);
        /// <summary>
        /// Together with _mustangRU4Version this bounds the open band rejected by the third rule of
        /// _unsupportedForBlackBird. Both ends are excluded, so 8.1.6243.0 and 8.5.5713.0
        /// themselves pass that rule.
        /// </summary>
        private static readonly Version _solitudeRU7Version = new Version(8, 1, 6243, 0);
        private static readonly Version _solitudeVersion = new Version(8, 1, 4528, 0);
        private static readonly Version _mustangRU4Version = new Version(8, 5, 5713, 0);
        private static readonly Version _mustangRU3Version = new Version(8, 5, 5032, 0);
        private static readonly Version _smp86Version = new Version(8, 6, 0, 0);

        /// <summary>
        /// Two rules. Any database below 7.1.8400.0 fails. A database at exactly 7.1.8400.0 fails
        /// unless the database records the listed package. Every higher version passes, for example
        /// 7.5.1670.0.
        /// </summary>
        private static readonly List<UnsupportedDatabaseVersion> _unsupportedForAlta =
            new List<UnsupportedDatabaseVersion>
                {
                    new UnsupportedDatabaseVersion
                        {
                            _fnCheckVersion = version => version < _minSMPVersion,
                            _requiredPackage = Guid.Empty,
                            _error = UIStrings.Supported_Database
                        },
                    new UnsupportedDatabaseVersion
                        {
                            _fnCheckVersion = version => version == _minSMPVersion,
                            _requiredPackage = new Guid("{89640c00-0feb-4a4d-b7b5-f12ea8b78707}"),
                            _error = UIStrings.Supported_Database
                        }
                };

        /// <summary>
        /// The same two rules as _unsupportedForAlta, plus one exact match that can't be waived: a
        /// database at 7.5.1670.0 always fails. So 7.1.8400.0 passes only with the package,
        /// 7.5.1670.0 never passes, and 7.5.3153.0 or later passes.
        /// </summary>
        private static readonly List<UnsupportedDatabaseVersion> _unsupportedForSnowBird =
            new List<UnsupportedDatabaseVersion>
                {
                    new UnsupportedDatabaseVersion
                        {
                            _fnCheckVersion = version => version < _minSMPVersion,
                            _requiredPackage = Guid.Empty,
                            _error = UIStrings.SnowbirdSupported_Database
                        },
                    new UnsupportedDatabaseVersion
                        {
                            _fnCheckVersion = version => version == _minSMPVersion,
                            _requiredPackage = new Guid("{89640c00-0feb-4a4d-b7b5-f12ea8b78707}"),
                            _error = UIStrings.SnowbirdSupported_Database
                        },
                    new UnsupportedDatabaseVersion
                        {
                            _fnCheckVersion = version => version == _minOrionVersion,
                            _requiredPackage = Guid.Empty,
                            _error = UIStrings.SnowbirdSupported_Database
                        }
                };

        /// <summary>
        /// A single lower bound with no waiving package. A database below 7.5.3153.0 fails, for
        /// example 7.5.1670.0 or 7.1.8400.0, while 7.5.3153.0 itself passes.
        /// </summary>
        private static readonly List<UnsupportedDatabaseVersion> _unsupportedForParkCity =
            new List<UnsupportedDatabaseVersion>
                {
                    new UnsupportedDatabaseVersion
                        {
                            _fnCheckVersion = version => version < _minSMPVersion75,
                            _requiredPackage = Guid.Empty,
                            _error = UIStrings.ParkCitySupported_Database
                        }
                };

        /// <summary>
        /// Fails every database below 7.6.1383.0, so a 7.5.3153.0 database can't be upgraded when
        /// this product is selected, while 7.6.1383.0 and later pass.
        /// </summary>
        private static readonly List<UnsupportedDatabaseVersion> _unsupportedForSolitude =
            new List<UnsupportedDatabaseVersion>
                {
                    new UnsupportedDatabaseVersion
                        {
                            _fnCheckVersion = version => version < _altaVersion,
                            _requiredPackage = Guid.Empty,
                            _error = UIStrings.SolitudeSupported_Database
                        }
                };
        private static readonly List<UnsupportedDatabaseVersion> _unsupportedForRaptor =
            new List<UnsupportedDatabaseVersion>
                {
                    new UnsupportedDatabaseVersion
                        {
                            _fnCheckVersion = version => version < _parkCityVersion,
                            _requiredPackage = Guid.Empty,
                            _error = UIStrings.RaptorSupported_Database
                        }
                };

        /// <summary>
        /// One list object shared by four product GUIDs. It fails any database below 8.5.3073.0, so
        /// an 8.1.4528.0 database is refused and 8.5.3073.0 passes.
        /// </summary>
        private static readonly List<UnsupportedDatabaseVersion> _unsupportedForMustang =
            new List<UnsupportedDatabaseVersion>
                {
                    new UnsupportedDatabaseVersion
                        {
                            _fnCheckVersion = version => version < _raptorVersion,
                            _requiredPackage = Guid.Empty,
                            _error = UIStrings.MustangSupported_Database
                        }
                };

        private static readonly List<UnsupportedDatabaseVersion> _unsupportedForBlackBird =
            new List<UnsupportedDatabaseVersion>
                {
                    new UnsupportedDatabaseVersion
                        {
                            _fnCheckVersion = version => version < _solitudeVersion,
                            _requiredPackage = Guid.Empty,
                            _error = UIStrings.BlackBirdSupported_Database
                        },
                    new UnsupportedDatabaseVersion //we need RU1 to upgrade or higher, ok
                        {
                            _fnCheckVersion = version => version == _solitudeVersion,
                            _requiredPackage = new Guid("7651358F-E2CF-4126-B05A-B959961CCEA7"),
                            _error = UIStrings.BlackBirdSupported_Database
                        },
                    new UnsupportedDatabaseVersion 
                        {
                            _fnCheckVersion = version => version > _solitudeRU7Version && version < _mustangRU4Version,
                            _requiredPackage = Guid.Empty,
                            _error = UIStrings.BlackBirdSupported_Database
                        },
                };

        /// <summary>
        /// Accepts 8.1.4528.0 only with hotfix 7651358F… recorded, then every version up to and
        /// including 8.5.5713.0. The third rule refuses anything above 8.5.5713.0, for example
        /// 8.6.0.0. The upper bound is the opposite of _unsupportedForBlackBird, which refuses
        /// below it.
        /// </summary>
        private static readonly List<UnsupportedDatabaseVersion> _unsupportedForMustangRU4 =
            new List<UnsupportedDatabaseVersion>
                {
                    new UnsupportedDatabaseVersion
                        {
                            _fnCheckVersion = version => version < _solitudeVersion,
                            _requiredPackage = Guid.Empty,
                            _error = UIStrings.MustangSupported_DatabaseRU4
                        },
                    new UnsupportedDatabaseVersion //we need RU1 to upgrade or higher, ok
                        {
                            _fnCheckVersion = version => version == _solitudeVersion,
                            _requiredPackage = new Guid("7651358F-E2CF-4126-B05A-B959961CCEA7"),
                            _error = UIStrings.MustangSupported_DatabaseRU4
                        },
                    new UnsupportedDatabaseVersion
                        {
                            _fnCheckVersion = version =>
                                version > _mustangRU4Version,
                            _requiredPackage = Guid.Empty,
                            _error = UIStrings.MustangSupported_DatabaseRU4
                        },                    
                };

        /// <summary>
        /// Fails any database below 8.5.5713.0, for example 8.5.5032.0 (_mustangRU3Version). The
        /// RU2, RU3 and 87 lists below apply this same bound and differ only in their message.
        /// </summary>
        private static readonly List<UnsupportedDatabaseVersion> _unsupportedForBlackBirdRU1 =
            new List<UnsupportedDatabaseVersion>
                {
                    new UnsupportedDatabaseVersion
                        {
                            _fnCheckVersion = version => version < _mustangRU4Version,
                            _requiredPackage = Guid.Empty,
                            _error = UIStrings.BlackBirdSupportedRU1_Database
                        }
                };

        /// <summary>
        /// Same bound as _unsupportedForBlackBirdRU1; only the resource message differs.
        /// </summary>
        private static readonly List<UnsupportedDatabaseVersion> _unsupportedForBlackBirdRU2 =
           new List<UnsupportedDatabaseVersion>
                {
                    new UnsupportedDatabaseVersion
                        {
                            _fnCheckVersion = version => version < _mustangRU4Version,
                            _requiredPackage = Guid.Empty,
                            _error = UIStrings.BlackBirdSupportedRU2_Database
                        }
                };
        /// <summary>
        /// Same bound again; each list has its own message so the error names the release being
        /// installed.
        /// </summary>
        private static readonly List<UnsupportedDatabaseVersion> _unsupportedForBlackBirdRU3 =
            new List<UnsupportedDatabaseVersion>
                {
                    new UnsupportedDatabaseVersion
                        {
                            _fnCheckVersion = version => version < _mustangRU4Version,
                            _requiredPackage = Guid.Empty,
                            _error = UIStrings.BlackBirdSupportedRU3_Database
                        },
                };

        /// <summary>
        /// Same 8.5.5713.0 lower bound, with its own message.
        /// </summary>
        private static readonly List<UnsupportedDatabaseVersion> _unsupportedFor87 =
            new List<UnsupportedDatabaseVersion>
                {
                    new UnsupportedDatabaseVersion
                        {
                            _fnCheckVersion = version => version < _mustangRU4Version,
                            _requiredPackage = Guid.Empty,
                            _error = UIStrings.Supported87_Database
                        }
                };

        /// <summary>
        /// Message from the most recent failure that set it. Handlers receive it on every step, and
        /// the wizard reads it after loads. Only failure paths assign it, and some of them, such as
        /// the SQL-version rules, leave it unchanged, so its text can come from an earlier call.
        /// </summary>
        public string LastError
        {
            get; private set;
        }

        /// <summary>
        /// ToList returns a new list each time, so callers can't modify _sqlInstances, and a later
        /// LoadSQLServerList doesn't change a list already handed out.
        /// </summary>
        public List<string> SQLInstances
        {
            get
            {
                return _sqlInstances.ToList();
            }
        }

        /// <summary>
        /// A snapshot copy, like SQLInstances; it reflects the last LoadExisitingDatabaseNames and
        /// is empty after a failed one.
        /// </summary>
        public List<string> DBInstances
        {
            get
            {
                return _databaseInstances.ToList();
            }
        }

        /// <summary>
        /// Threshold for DatabaseVersionsValidation. When one of its three listed GUIDs is selected
        /// and the database holds more than this many packages, it sets the DisabledPackageRefresh
        /// property. A count of exactly 300 does not trigger it; 301 does. Crossing the threshold
        /// never fails validation.
        /// </summary>
        public const int LargePackageCount = 300;

        #region Initialization Methods
        /// <summary>
        /// Initializes the instance for the specified threshold.
        /// </summary>
        /// <param name="mode">The mode to intitalize.</param>
        public void Initialize(DBSettingsViewModelType mode)
        {
            // Only sets the platform version; the server and database lists keep whatever an
            // earlier load left in them.
            InitializePlatformVersion(mode);
        }
        
        /// <summary>
        /// Initializes the instance for the specified threshold.
        /// </summary>
        /// <param name="mode">The mode to intitalize.</param>
        /// <param name="sqlInstance">The sql instance.</param>
        /// <param name="useExistingDB">if set to <c>true</c> [use existing DB].</param>
        /// <param name="useWindowsAuth">if set to <c>true</c> [use windows autentication].</param>
        /// <param name="sqlUserName">Name of the SQL user.</param>
        /// <param name="sqlPassword">The SQL password.</param>
        public void Initialize(DBSettingsViewModelType mode, string sqlInstance, bool useExistingDB, bool useWindowsAuth, string sqlUserName, SecureString sqlPassword)
        {
            // Runs before the database load so that IsSQLVersionValid, reached through
            // LoadExisitingDatabaseNames, compares against the version for this mode.
            InitializePlatformVersion(mode);

            if (useExistingDB)
            {
                // The returned code is discarded here. Callers learn the outcome from DBInstances,
                // which is empty on any failure, and from LastError on the failures that set it.
                LoadExisitingDatabaseNames(sqlInstance, useWindowsAuth, sqlUserName, sqlPassword);
            }
        }

        /// <summary>
        /// Initializes the platform version.
        /// </summary>
        /// <param name="mode">The mode.</param>
        private void InitializePlatformVersion(DBSettingsViewModelType mode)
        {
            // Install mode asks the product listing for the platform version of the components
            // chosen to install; every other mode reads the platform version already installed on
            // the machine.
            _platformVersion = (mode == DBSettingsViewModelType.Install ? SimApplicationContext.Current.ProductListingManager.GetPlatfromVersion(SimWizardContext.Current.InstallManager.ComponentsToInstall, false) 
                                : Utils.GetInstalledPlatformVersion(true));

            // When the chosen components give no known version in install mode, this falls back to
            // the installed one, and to SmpUnknownVersion when nothing is installed. This path
            // therefore never leaves _platformVersion null.
            if (mode == DBSettingsViewModelType.Install && _platformVersion == Utils.SmpUnknownVersion)
            {
                _platformVersion = Utils.GetInstalledPlatformVersion(true) ?? Utils.SmpUnknownVersion;
            }
        }
        #endregion

        #region Database List Population

        /// <summary>
        /// Loads the list of SQL servers.
        /// </summary>
        /// <returns></returns>
        public DBSettingsManagerErrors LoadSQLServerList(out string proposedDefaultSelection)
        {
            // Assigned before the try so the out parameter has a value on the exception path,
            // where the method returns kFailed.
            proposedDefaultSelection = String.Empty;
            try
            {
                // retun no proposed default value, we'll find it in LoadSQLServers
                List<string> sqlServerNames = LoadSQLServers(out proposedDefaultSelection);

                // Replaces the stored list only when LoadSQLServers returns. LoadSQLServers
                // catches its own detection errors and returns what it gathered, so even a partly
                // failed scan replaces the list.
                _sqlInstances = sqlServerNames;

                return DBSettingsManagerErrors.kNoErrors;
            }
            catch (Exception ex)
            {
                LogActivity.ReportException("Unable to load SQL server list.", ex);
            }

            // Reached only through the catch; proposedDefaultSelection is still empty and
            // _sqlInstances keeps its earlier contents.
            return DBSettingsManagerErrors.kFailed;
        }

        /// <summary>
        /// Loads the SQL servers.
        /// </summary>
        /// <returns></returns>
        private List<string> LoadSQLServers(out string proposedDefaultSelection)
        {
            List<string> serverNames = new List<string>();
            proposedDefaultSelection = String.Empty;

            // One progress scope spans both detection passes. Progress goes to 20 after the host
            // name resolves, up by 20 inside the first pass, set to 50, up by 20 inside the second
            // pass, then set to 80. Disposing the scope on exit ends the progress display even
            // when an exception is caught.
            using (var progress = Progress.GetProgress(1, null))
            {
                try
                {
                    // Both passes need the host name. If this throws a SocketException, neither
                    // pass runs and the method returns an empty list.
                    var hostname = Dns.GetHostName();
                    LogActivity.ReportInfo("DatabaseConfigurationView - Resolved local hostname '" + hostname + "'");

                    progress.SetCurrent(20);

                    // This flag only picks the order of the two sources; both are always called.
                    // Each returns at once when a default has already been proposed, so the second
                    // source does real work only when the first left proposedDefaultSelection
                    // empty. When IsWin2k12OrLaterInstalled is true, WMI goes first; otherwise the
                    // network enumerator does.
                    bool win2k14orabove = InstallReadinessCheckUtils.IsWin2k12OrLaterInstalled();

                    // on win2k12 and above, we attempt WMI detection first
                    // if that doesn't work, fall back to data sources
                    if (win2k14orabove)
                    {
                        // may run the remoting routine
                        SqlDetectionWmi(ref proposedDefaultSelection, progress, hostname, serverNames);
                    }
                    else
                    {
                        // try data sources first
                        SqlDetectionDirect(ref proposedDefaultSelection, progress, hostname, serverNames);
                    }

                    // The second pass mirrors the first and runs whichever source did not run
                    // above, sharing the same list so names from both end up together.
                    progress.SetCurrent(50);

                    if (!win2k14orabove)
                    {
                        // may run the remoting routine
                        SqlDetectionWmi(ref proposedDefaultSelection, progress, hostname, serverNames);
                    }
                    else
                    {
                        // try data sources
                        SqlDetectionDirect(ref proposedDefaultSelection, progress, hostname, serverNames);
                    }

                    progress.SetCurrent(80);

                    LogActivity.ReportInfo("DatabaseConfigurationView - PopulateServerNames Completed");
                }
                catch (SocketException socketEx)
                {
                    // A failure in either pass ends detection here. Names added before the failure
                    // stay in serverNames and are still returned.
                    LogActivity.ReportException("DatabaseConfigurationView - PopulateServerNames (Dns.GetHostName failed)", socketEx);
                }
                catch (Exception ex)
                {
                    LogActivity.ReportException("DatabaseConfigurationView - PopulateServerNames", ex);
                }
            }

            // Never null: an empty list when nothing was found or detection failed early.
            return serverNames;
        }

        /// <summary>
        /// Directly get the data source enumerator and try to add the instance names
        /// </summary>
        /// <param name="hostname"></param>
        /// <param name="instances"></param>
        private void SqlDetectionDirect(ref string proposedDefaultSelection, IProgress progress, string hostname, List<string> instances)
        {
            using (PerformanceLogger.Start("SqlDetectionDirect"))
            {
                // Skips the whole network query when an earlier pass already proposed a default.
                if (string.IsNullOrEmpty(proposedDefaultSelection))
                {
                    // SqlDataSourceEnumerator lists SQL Server instances visible on the network as
                    // a DataTable. Select with an empty filter keeps every row and sorts it by
                    // server name, then instance name, so the list is built in that order.
                    var sources = SqlDataSourceEnumerator.Instance.GetDataSources().Select("", "ServerName ASC, InstanceName ASC");

                    // Logs the raw row count before any filtering below.
                    LogActivity.ReportInfo(string.Format(@"DatabaseConfigurationView - PopulateServerNames: Found {0} SqlDataSources", sources.Length));

                    // Adds 20 to the shared progress, which LoadSQLServers then overrides with its
                    // own fixed values.
                    progress.IncrementCurrent(20);

                    foreach (DataRow row in sources)
                    {
                        var serverName = (string)row["ServerName"];

                        var instanceName = "";
                        // A default instance has a null InstanceName and keeps the bare server
                        // name. A named instance becomes server\instance, for example SRV and
                        // SQLEXPRESS give SRV\SQLEXPRESS.
                        if (row["InstanceName"] != DBNull.Value)
                            instanceName = "\\" + (string)row["InstanceName"];

                        var fullServerName = serverName + instanceName;
                        bool selectionValid = true;
                        // Stays 0 when the row has no Version value. Every switch below lists 0 as
                        // one of its cases.
                        int version = 0;

                        if (row["Version"] != DBNull.Value)
                        {
                            // Keeps only the major number: "10.50.1600.1" gives 10. A value that
                            // isn't numeric before the first dot makes int.Parse throw, which ends
                            // this pass through the catch in LoadSQLServers.
                            version = int.Parse(row["Version"].ToString().Split('.')[0]);
                        }
                        // For a 7.5.x platform, majors 0, 9, 10 and 11 clear selectionValid.
                        if (_platformVersion != null && (_platformVersion >= new Version(7, 5, 0) && _platformVersion < new Version(7, 6, 0)))
                        {
                            switch (version) //7.5 supports 2005(9), 2008(10) and 2012(11)
                            {
                                case 0:
                                case 9:
                                case 10:
                                case 11:
                                    selectionValid = false;
                                    break;
                            }
                        }
                        // This if/else runs after the 7.5 check. From 7.6 on, majors 0, 10, 11 and
                        // 12 clear the flag. On any other platform, including a null one and a
                        // 7.5.x one already handled above, majors 0, 9 and 10 clear it.
                        if (_platformVersion != null &&
                            _platformVersion >= new Version(7, 6, 0) )
                        {
                            switch (version) //7.6 supports 2008(10), 2012(11), 2014(12)
                            {
                                case 0:
                                case 10:
                                case 11:
                                case 12:
                                    selectionValid = false;
                                    break;
                            }
                        }
                        else
                        {
                            switch (version) //7.0 supports 2005(9), 2008(10)
                            {
                                case 0:
                                case 9:
                                case 10:
                                    selectionValid = false;
                                    break;
                            }
                        }
                        // Whatever the version, a row whose server name equals the local host
                        // name, ignoring case, ends with selectionValid true.
                        if (serverName.ToLower().Equals(hostname.ToLower()))
                        {
                            selectionValid = true;
                        }

                        // Rows left with selectionValid false are the ones added. Names are
                        // upper-cased before the Contains test, so two rows differing only in case
                        // produce one entry, as do entries already added by the WMI pass.
                        if (!selectionValid)
                        {
                            if (!instances.Contains(fullServerName.ToUpper()))
                                instances.Add(fullServerName.ToUpper());

                            if (serverName.ToLower().Equals(hostname.ToLower()))
                            {
                                proposedDefaultSelection = fullServerName.ToUpper();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Use remoting to run required detection code as SYSTEM
        /// </summary>
        /// <param name="hostname"></param>
        /// <param name="instances"></param>
        private void SqlDetectionWmi(ref string proposedDefaultSelection, IProgress progress, string hostname, List<string> instances)
        {
            using (PerformanceLogger.Start("SqlDetectionWmi"))
            {
                // Same guard as SqlDetectionDirect: a default proposed by an earlier pass skips
                // the whole WMI query.
                if (string.IsNullOrEmpty(proposedDefaultSelection))
                {
                    LogActivity.ReportInfo(string.Format(@"DatabaseConfigurationView - Checking WMI for local SQL Server"));

                    // Keys follow SQL Server service naming, MSSQLSERVER for the default instance
                    // and MSSQL$<name> for a named one. This source sees only instances on the
                    // local machine.
                    var serverDictionary = SQLAuth.DetectLocalSQLServer();

                    progress.IncrementCurrent(20);

                    foreach (var instanceName in serverDictionary)
                    {
                        var detectInfo = instanceName.Value;
                        if (detectInfo.IsInstalled)
                        {
                            // Falls back to "localhost" only when the host name is an empty
                            // string.
                            var serverInstance = (hostname != string.Empty ? hostname : "localhost");
                            // Substring(6) removes the six-character "MSSQL$" prefix, so
                            // MSSQL$SQLEXPRESS on host SRV becomes SRV\SQLEXPRESS. A key that is
                            // neither MSSQLSERVER nor MSSQL$-prefixed keeps the bare host name.
                            if (instanceName.Key != "MSSQLSERVER" && instanceName.Key.StartsWith("MSSQL$"))
                            {
                                // named instance(s) take the form of ".\\SQLEXPRESS"
                                serverInstance = serverInstance + "\\" + instanceName.Key.Substring(6, instanceName.Key.Length - 6);
                            }

                            // 8.7 onwards,  will support  SQL 2012, 2014, 2016, 2017 Enterprise and Standard editions with minimum system requirements
                            // 8.6 onwards, SQL 2016 will be added, SQL 2012 and SQL 2014 Express edition will be allowed.
                            // 8.5 onwards, SQL 2017 will be added , similarly SQL 2019 from ITMS 8.5.5300 release
                            // 8.1 to 8.5, SQL 2012 and SQL 2014 will be supported for ITMS 8.x which is a change from end of life SQL 2008 support
                            // we should exclude them if we're running 2012/2014 db creation on 7.5
                            if (detectInfo._sqlServerVersion == SqlServerType.SQLServer2005 && _platformVersion != null && _platformVersion < new Version(7, 6, 0))
                            {
                                // The branches are tried in order and the first one that matches
                                // decides. Every accepted instance also overwrites
                                // proposedDefaultSelection, so when several are accepted, the last
                                // one in the dictionary's order becomes the proposed default.
                                LogActivity.ReportInfo(string.Format(@"DatabaseConfigurationView - Found (via WMI) local SQL Server '{0}' v{1}", serverInstance.ToUpper(), detectInfo.Version));
                                proposedDefaultSelection = serverInstance.ToUpper();
                                instances.Add(serverInstance.ToUpper());
                            }
                            else if (detectInfo._sqlServerVersion == SqlServerType.SQLServer2008)
                            {
                                // SQL 2008 is accepted here with no platform condition at all.
                                LogActivity.ReportInfo(string.Format(@"DatabaseConfigurationView - Found (via WMI) local SQL Server '{0}' v{1}", serverInstance.ToUpper(), detectInfo.Version));
                                proposedDefaultSelection = serverInstance.ToUpper();
                                instances.Add(serverInstance.ToUpper());
                            }
                            else if (_platformVersion >= new Version(7, 5, 0) && _platformVersion < new Version(7, 6, 0) && detectInfo._sqlServerVersion == SqlServerType.SQLServer2012)
                            {
                                // Covers SQL 2012 only for a 7.5.x platform. From 7.6 on, SQL 2012
                                // is taken by the next branch.
                                LogActivity.ReportInfo(string.Format(@"DatabaseConfigurationView - Found (via WMI) local SQL Server '{0}' v{1}", serverInstance.ToUpper(), detectInfo.Version));
                                proposedDefaultSelection = serverInstance.ToUpper();
                                instances.Add(serverInstance.ToUpper());
                            }
                            else if (_platformVersion >= new Version(7, 6, 0) && (detectInfo._sqlServerVersion == SqlServerType.SQLServer2014 || detectInfo._sqlServerVersion == SqlServerType.SQLServer2012))
                            {
                                // From 7.6 on, this branch already accepts SQL 2012 and 2014. The
                                // later branches therefore add acceptance only for SQL 2016, 2017,
                                // 2019 and 2022.
                                LogActivity.ReportInfo(string.Format(@"DatabaseConfigurationView - Found (via WMI) local SQL Server '{0}' v{1}", serverInstance.ToUpper(), detectInfo.Version));
                                proposedDefaultSelection = serverInstance.ToUpper();
                                instances.Add(serverInstance.ToUpper());
                            }
                            else if (_platformVersion >= new Version(8, 1, 0) && (detectInfo._sqlServerVersion == SqlServerType.SQLServer2014 || detectInfo._sqlServerVersion == SqlServerType.SQLServer2012 || detectInfo._sqlServerVersion == SqlServerType.SQLServer2016))
                            {
                                // From platform 8.1.0, SQL 2016 is admitted as well.
                                LogActivity.ReportInfo(string.Format(@"DatabaseConfigurationView - Found (via WMI) local SQL Server '{0}' v{1}", serverInstance.ToUpper(), detectInfo.Version));
                                proposedDefaultSelection = serverInstance.ToUpper();
                                instances.Add(serverInstance.ToUpper());
                            }
                            else if (_platformVersion >= new Version(8, 5, 4400) && (detectInfo._sqlServerVersion == SqlServerType.SQLServer2014 || detectInfo._sqlServerVersion == SqlServerType.SQLServer2012 || detectInfo._sqlServerVersion == SqlServerType.SQLServer2016 || detectInfo._sqlServerVersion == SqlServerType.SQLServer2017))
                            {
                                // From 8.5.4400, SQL 2017 is admitted as well.
                                LogActivity.ReportInfo(string.Format(@"DatabaseConfigurationView - Found (via WMI) local SQL Server '{0}' v{1}", serverInstance.ToUpper(), detectInfo.Version));
                                proposedDefaultSelection = serverInstance.ToUpper();
                                instances.Add(serverInstance.ToUpper());
                            } 
                            else if (_platformVersion >= new Version(8, 5, 5300) && (detectInfo._sqlServerVersion == SqlServerType.SQLServer2014 || detectInfo._sqlServerVersion == SqlServerType.SQLServer2012 || detectInfo._sqlServerVersion == SqlServerType.SQLServer2016 || detectInfo._sqlServerVersion == SqlServerType.SQLServer2017 || detectInfo._sqlServerVersion == SqlServerType.SQLServer2019))
                            {
                                // From 8.5.5300, SQL 2019 is admitted as well.
                                LogActivity.ReportInfo(string.Format(@"DatabaseConfigurationView - Found (via WMI) local SQL Server '{0}' v{1}", serverInstance.ToUpper(), detectInfo.Version));
                                proposedDefaultSelection = serverInstance.ToUpper();
                                instances.Add(serverInstance.ToUpper());
                            }
                            else if (_platformVersion >= new Version(8, 7, 1000) && (detectInfo._sqlServerVersion == SqlServerType.SQLServer2014 || detectInfo._sqlServerVersion == SqlServerType.SQLServer2016 || detectInfo._sqlServerVersion == SqlServerType.SQLServer2017 || detectInfo._sqlServerVersion == SqlServerType.SQLServer2019 || detectInfo._sqlServerVersion == SqlServerType.SQLServer2022))
                            {
                                // Reached only for SQL 2022 on 8.7.1000 or later, because SQL 2014
                                // to 2019 on such a platform already matched an earlier branch.
                                LogActivity.ReportInfo(string.Format(@"DatabaseConfigurationView - Found (via WMI) local SQL Server '{0}' v{1}", serverInstance.ToUpper(), detectInfo.Version));
                                proposedDefaultSelection = serverInstance.ToUpper();
                                instances.Add(serverInstance.ToUpper());
                            }
                            else
                            {
                                // Everything else is logged and left out, for example SQL 2016 on
                                // an 8.0 platform or SQL 2017 on 8.5.3073.
                                LogActivity.ReportInfo(string.Format(@"DatabaseConfigurationView - Found (via WMI) local SQL Server '{0}' v{1}; excluded from list", serverInstance.ToUpper(), detectInfo.Version));
                            }
                        }
                        else
                        {
                            // Logged once for each entry that is not installed, so the message can
                            // repeat in one pass.
                            LogActivity.ReportInfo(string.Format(@"DatabaseConfigurationView - No local SQL Server detected (via WMI)"));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loads the exisiting database names.
        /// </summary>
        /// <param name="sqlServerName">Name of the SQL server.</param>
        /// <param name="useWindowsAuthentication">if set to <c>true</c> [use windows authentication].</param>
        /// <param name="userName">Name of the user.</param>
        /// <param name="password">The password.</param>
        /// <returns></returns>
        public DBSettingsManagerErrors LoadExisitingDatabaseNames(string sqlServerName, bool useWindowsAuthentication, string userName, SecureString password)
        {
            LogActivity.ReportInfo(string.Format(@"DatabaseConfigurationView - PopulateDbNames Starting: Database {0}", sqlServerName));
            // Cleared before connecting, so every early return below leaves DBInstances empty
            // rather than holding names from a previous server.
            _databaseInstances.Clear();

            // CancelProxy.Wrap supplies the SQLAuth object used for the rest of the method. The NS
            // account comes from the wizard's stored config, not from this method's arguments.
            SQLAuth sqlAuth = CancelProxy.Wrap(new SQLAuth(useWindowsAuthentication
                                                            , sqlServerName
                                                            , userName
                                                            , password
                                                            , SimWizardContext.Current.InstallManager.ConfigParams.NsUserName
                                                            , SimWizardContext.Current.InstallManager.ConfigParams.NsPassword));

            // The busy dialog is disposed on every exit from this block, including the error
            // returns inside it.
            using (BusyDialog.Get(UIStrings.Getting_Databases))
            {
                if (sqlAuth.VerifyConnection())
                {
                    var databases = sqlAuth.Databases;
                    if (_platformVersion != null) // can be null if this is a non-121 RU and SMP is cannot be automatically picked up from the database table
                    {
                        // The server's SQL type is checked against the platform before any names
                        // are listed. This path returns without setting LastError.
                        if (!IsSQLVersionValid(sqlAuth))
                        {
                            LogActivity.ReportWarning(string.Format(@"DatabaseConfigurationView - CredentialsVerified: Unsupported Sql Database Version Found during Credential Verification"));
                            return DBSettingsManagerErrors.kUnsupportedSQLForPlatformBelow75;
                        }
                    }

                    // A reachable server with no databases is its own error, with a message naming
                    // the server.
                    if (sqlAuth.Databases.Count <= 0)
                    {
                        LastError = string.Format(UIStrings.Existing_Databases_Not_Found, sqlServerName, Environment.NewLine);
                        return DBSettingsManagerErrors.kNoDatabasesFound;
                    }

                    foreach (string testDBName in databases)
                    {
                        _databaseInstances.Add(testDBName);
                    }

                    LogActivity.ReportInfo(string.Format(@"DatabaseConfigurationView - PopulateDbNames: {0} Database Catalogs found", sqlServerName));
                }
                else
                {
                    // The SQLAuth error text becomes LastError so the wizard can show why the
                    // connection failed.
                    LastError = sqlAuth.Error;
                    LogActivity.ReportError("DatabaseConfigurationView - PopulateDbNames: - Connect failed: " + sqlAuth.Error);
                    return DBSettingsManagerErrors.kSQLConnectionFailed;
                }
            }

            LogActivity.ReportInfo(string.Format(@"DatabaseConfigurationView - PopulateDbNames Completed"));

            return DBSettingsManagerErrors.kNoErrors;
        }
        #endregion

        /// <summary>
        /// Finds the required-hotfix table whose key equals datbaseVersion exactly. For each
        /// selected product with an entry whose preconditions hold, it checks that the hotfix's MSI
        /// code is recorded in the database. Every missing hotfix is gathered into one message
        /// instead of stopping at the first. The local name parkCityHfs holds whichever version's
        /// table was found.
        /// </summary>
        private DBSettingsManagerErrors ValidateDatabaseHFs(Version datbaseVersion, string database, IEnumerable<Xml.Product> productsToInstall, DBConfiguredProducts nsConfiguredPackages)
        {
            Dictionary<Guid, HotFixDefinition> parkCityHfs;
            // No table for this exact version means no hotfix is required, for example a database
            // at 8.1.6243.0 passes here.
            if (!_databaseHFs.TryGetValue(datbaseVersion, out parkCityHfs))
            {
                return DBSettingsManagerErrors.kNoErrors;
            }

            var errorString = new StringBuilder();
            bool requiredHfMissed = false;

            foreach (var selectedProduct in productsToInstall)
            {
                HotFixDefinition hfOnTheDisk;

                // Products with no entry in the table are ignored.
                if (parkCityHfs.TryGetValue(selectedProduct.ProductInstallGuid, out hfOnTheDisk))
                {
                    // If the entry names a configured product, the database must contain it;
                    // otherwise the hotfix doesn't apply to this upgrade.
                    if (hfOnTheDisk.ExisitingProductCode == Guid.Empty || nsConfiguredPackages.ContainsProduct(hfOnTheDisk.ExisitingProductCode))
                    {
                        // The same rule for the MSI product code. When both preconditions are
                        // empty, the hotfix applies whenever the product is selected.
                        if (hfOnTheDisk.ExisitingMsiProductCode == Guid.Empty || nsConfiguredPackages.ContainsMSIInstallation(hfOnTheDisk.ExisitingMsiProductCode))
                        {
                            // The hotfix counts as missing unless its own MSI code is recorded.
                            // Example: for a 7.5.1670.0 database with the first _HotfixesOrion
                            // product selected and that hotfix absent, its description is added to
                            // the list.
                            if (!nsConfiguredPackages.ContainsMSIInstallation(hfOnTheDisk.HotfixGuid))
                            {
                                errorString.Append(Environment.NewLine + "❏" + hfOnTheDisk.HotfixDescription);
                                requiredHfMissed = true;
                            }
                        }
                    }
                }
            }

            // All entries have been examined before deciding, so the message lists every missing
            // hotfix at once.
            if (!requiredHfMissed)
            {
                return DBSettingsManagerErrors.kNoErrors;
            }

            // Format arguments are the requested database name, a newline and the collected ❏
            // list.
            LastError = string.Format(UIStrings.UpdateDatabase_ExistingHF_Non_Supported, database, Environment.NewLine, errorString);
            return DBSettingsManagerErrors.kUpdateDatabase_Existing_Non_Supported;
        }

        /// <summary>
        /// Runs each selected product's rejection rules against the database version and returns at
        /// the first rule that matches and is not waived. Product order, then rule order within a
        /// list, decides which message appears when several would match.
        /// </summary>
        private DBSettingsManagerErrors ValidateDBVersion(Version datbaseVersion, ServerValidationInfo info, IEnumerable<Xml.Product> productsToInstall)
        {
            foreach (var product in productsToInstall)
            {
                List<UnsupportedDatabaseVersion> versions;
                if (_unsupportedDatabasesForProduct.TryGetValue(product.ProductInstallGuid, out versions))
                {
                    foreach (var unsupportedDatabaseVersion in versions)
                    {
                        if (unsupportedDatabaseVersion._fnCheckVersion(datbaseVersion))
                        {
                            // A rule with a required package is waived when the database records
                            // that package as an MSI installation; a rule without one always
                            // fails. Example: under _unsupportedForBlackBird, a database at
                            // exactly 8.1.4528.0 passes only when hotfix 7651358F… is recorded.
                            if (unsupportedDatabaseVersion._requiredPackage == Guid.Empty || !info.NsConfiguredPackages.ContainsMSIInstallation(unsupportedDatabaseVersion._requiredPackage)) //ok, we are upgrading from RU1, RU2, cool
                            {
                                // For the on-box message the product is named by ReleaseName, then
                                // ReleaseShortName, and only then by the rule's own message text.
                                var dbName = unsupportedDatabaseVersion._error;

                                if (!string.IsNullOrEmpty(product.ReleaseName))
                                {
                                    dbName = product.ReleaseName;
                                }
                                else if (!string.IsNullOrEmpty(product.ReleaseShortName))
                                {
                                    dbName = product.ReleaseShortName;
                                }

                                // The on-box message names the product. The other message names
                                // the requested database and appends the rule's message text.
                                LastError = info.OnBoxUpgradeMode
                                        ? String.Format(UIStrings.OnBoxUpdateDatabase_Existing_Non_Supported, dbName, Environment.NewLine)
                                        : String.Format(UIStrings.UpdateDatabase_Existing_Non_Supported, info.RequestedDatabaseName, Environment.NewLine, unsupportedDatabaseVersion._error);
                                return DBSettingsManagerErrors.kUpdateDatabase_Existing_Non_Supported;

                            }
                        }
                    }
                }
            }

            return DBSettingsManagerErrors.kNoErrors;
        }

        /// <summary>
        /// Runs the existing-database upgrade checks in a fixed order: version rules, then required
        /// hotfixes, then the FIPS bound. The first failure is returned. A registry value can
        /// bypass all three.
        /// </summary>
        private DBSettingsManagerErrors DbUpgradeValidation(ServerValidationInfo info, IEnumerable<Xml.Product> productsToInstall)
        {
            // check the registry kill-switch for online-but-surprise-me validations
            int value = 0;
            // Registry.GetValue returns null when the key is missing and the supplied default, the
            // string "0", when only the value is missing. The cast to int succeeds only for a
            // DWORD value; any exception leaves value at 0 and validation runs.
            try
            {
                value = (int)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Brareza\Aim\IgnoreDBUpgradeValidation", "Enable", "0");
                LogActivity.ReportWarning("Existing database version upgrade validation bypass enabled (ignoring results) (HKEY_LOCAL_MACHINE\\SOFTWARE\\Brareza\\Aim\\IgnoreDBUpgradeValidation registry setting present)");
            }
            catch (Exception)
            {
                value = 0;
            }

            // A nonzero registry value, a missing NS version or the EMPTY marker all skip
            // validation, since there is no version to compare.
            if (value != 0 || string.IsNullOrEmpty(info.DatabaseNSVersion) || info.DatabaseNSVersion == "EMPTY")
            {
                return DBSettingsManagerErrors.kNoErrors;
            }

            // Parsed only after the empty and EMPTY cases are excluded, since neither is a valid
            // version string.
            var version = new Version(info.DatabaseNSVersion);

            //check that for given version of database there is no set of hotfixes that are unsupproted
            var dbValidationResult = ValidateDBVersion(version, info, productsToInstall);

            if (dbValidationResult != DBSettingsManagerErrors.kNoErrors)
            {
                return dbValidationResult;
            }

            // Runs only when no rejection rule matched. Its message uses the requested database
            // name.
            dbValidationResult = ValidateDatabaseHFs(version, info.RequestedDatabaseName, productsToInstall, info.NsConfiguredPackages);

            if (dbValidationResult != DBSettingsManagerErrors.kNoErrors)
            {
                return dbValidationResult;
            }

            if (Utils.IsFipsEnabled() && version < _parkCityVersion)
            {
                LastError = string.Format(UIStrings.FIPSDBValidationMessage, version);
                return DBSettingsManagerErrors.kFIPSDBValidationFailed;
            }

            return DBSettingsManagerErrors.kNoErrors;
        }

        private static bool DatabaseValidationIsRequired(ProductsCollection products)
        {
            // True when any of the fifteen upgradable GUIDs is in the selection; the method group
            // products.Contains is the predicate passed to Any.
            return _upgradablePlatformsList.Any(products.Contains);
        }

        #region Verify Connection Settings

        /// <summary>
        /// Verifies the current settings already loaded in the 
        /// NS Configuration Utility - Uses the ValidateSettings.
        /// </summary>
        /// <param name="errorProcessor">The error processor.</param>
        /// <returns></returns>
        public DBSettingsManagerErrors VerifyCurrentSettings(ErrorHandler errorProcessor)
        {
            // Builds a fresh bundle from the wizard's stored connection settings. The nested
            // _nsParams initializer sets properties on the object the field already holds;
            // _forOnBoxUpgrade stays false and _sqlNewName stays empty.
            SettingsToValidate settings = new SettingsToValidate
            {
                _errorProcessor = errorProcessor,
                _nsParams =
                {
                    SqlServerName = SimWizardContext.Current.InstallManager.ConfigParams.SqlServerName,
                    UseWindowsAuthentication = SimWizardContext.Current.InstallManager.ConfigParams.UseWindowsAuthentication,
                    SqlUserName = SimWizardContext.Current.InstallManager.ConfigParams.SqlUserName,
                    SqlPassword = SimWizardContext.Current.InstallManager.ConfigParams.SqlPassword,
                    UseExisting = SimWizardContext.Current.InstallManager.ConfigParams.UseExisting,
                    DatabaseName = SimWizardContext.Current.InstallManager.ConfigParams.DatabaseName,
                    DatabaseTimeout = SimWizardContext.Current.InstallManager.ConfigParams.DatabaseTimeout
                }
            };

            return VerifySettings(settings);
        }

        // overload for the NS Config Utility
        public DBSettingsManagerErrors VerifySettings(SettingsToValidate settings)
        {
            // The out values are discarded; this overload only returns the final code.
            Version existingDBVersion;
            bool emptyDB;
            List<LicenseDbInfo> licenses;

            return VerifySettings(settings, out existingDBVersion, out emptyDB, out licenses);
        }
        /// <summary>
        /// Verifies the settings.
        /// </summary>
        /// <param name="settings">The settings to validate.</param>
        /// <param name="existingDBVersion">The existing dB version.</param>
        /// <param name="emptyDB">if set to <c>true</c> database is empty.</param>
        /// <param name="licenses">The licenses found in the database.</param>
        /// <returns></returns>
        public DBSettingsManagerErrors VerifySettings(SettingsToValidate settings, out Version existingDBVersion, out bool emptyDB, out List<LicenseDbInfo> licenses)
        {
            DBSettingsManagerErrors error;
            // Outputs get defaults first so every early return still leaves them defined: a null
            // version, an empty licence list and emptyDB false.
            existingDBVersion = null;
            licenses = new List<LicenseDbInfo>();
            emptyDB = false;

            // Records that the handler already accepted the Express warning, so
            // CheckForSQL2005Express is not asked about it again at the end.
            bool sqlExpress = false;

            using (var prog = Progress.GetProgress(1, null))
            {
                // Name-based and case-insensitive, so srv\sqlexpress is caught here. An Express
                // instance under another instance name is left to the type check at the end.
                if (settings._nsParams.SqlServerName.ToUpper().EndsWith(@"\SQLEXPRESS"))
                {
                    LogActivity.ReportWarning(string.Format(@"DBSettingsViewModel - Next_Click: SQLExpress Database Selected"));

                    // A declining handler ends the run with kFailed, not kSQLExpressDetected. The
                    // handler receives LastError as it stands, which may come from an earlier
                    // call.
                    if (!settings._errorProcessor(DBSettingsManagerErrors.kSQLExpressDetected, LastError))
                    {
                        return DBSettingsManagerErrors.kFailed;
                    }

                    sqlExpress = true;
                }
                // The SQL version is checked against the platform before connecting, from local
                // WMI data or the network enumerator.
                error = CheckSQLServer(settings._nsParams.SqlServerName);

                if (!settings._errorProcessor (error, LastError))
                {
                    return error;
                }

                prog.SetCurrent(10);

                ServerValidationInfo connectionInfo;
                // Connects and gathers the database facts. connectionInfo stays null when the
                // connection or the permission check fails.
                error = VerifyDatabaseSettings(settings, out connectionInfo);
                prog.SetCurrent(50);

                if (!settings._errorProcessor(error, LastError))
                {
                    return error;
                }

                if (connectionInfo != null)
                {
                    // Set before DatabaseVersionsValidation, which reaches ValidateDBVersion,
                    // where this flag chooses the message form.
                    connectionInfo.OnBoxUpgradeMode = settings._forOnBoxUpgrade;
                }

                if (connectionInfo != null &&
                    !string.IsNullOrEmpty(connectionInfo.DatabaseNSVersion))
                {
                    try
                    {
                        // A version string that doesn't parse leaves existingDBVersion null
                        // instead of failing verification; the later checks still use the raw
                        // string.
                        existingDBVersion = new Version(connectionInfo.DatabaseNSVersion);
                    }
                    catch (Exception)
                    {
                    }
                }

                if (connectionInfo != null)
                {
                    // Licences go to the caller as soon as they are read, even if a later check
                    // stops the chain.
                    licenses = connectionInfo.Licenses;
                }

                // Applies the edition and version rules to the type SQLAuth detected, then the
                // create-over-existing check.
                error = SQLValidation(connectionInfo);

                if (!settings._errorProcessor(error, LastError))
                {
                    return error;
                }

                prog.SetCurrent(60);

                error = CheckForEmptyOrNonBrarezaDB(connectionInfo);

                // emptyDB is set before the handler sees the code, so callers learn the database
                // is empty even when the handler stops here.
                if (error == DBSettingsManagerErrors.kDatabseEmpty)
                {
                    emptyDB = true;
                }

                if (!settings._errorProcessor(error, LastError))
                {
                    return error;
                }

                // Upgrade rules for an existing database. When everything passes, this code is
                // what the method finally returns.
                error = DatabaseVersionsValidation(connectionInfo);

                if (!settings._errorProcessor(error, LastError))
                {
                    return error;
                }

                prog.SetCurrent(70);

                // The Express result goes only to the handler and is not stored in error; a
                // decline returns kFailed.
                if (!sqlExpress && !settings._errorProcessor (CheckForSQL2005Express(connectionInfo), LastError))
                {
                    return DBSettingsManagerErrors.kFailed;
                }

                prog.SetCurrent(90);
            }

            // Holds DatabaseVersionsValidation's code, normally kNoErrors, because the final
            // Express check doesn't update it.
            return error;
        }

        /// <summary>
        /// Connects with the chosen server and account and gathers what the later checks read: the
        /// detected server and its type, whether the database exists, its NS version, autogrow,
        /// package count, compatibility level, configured products and licences. A failed connection
        /// or missing permissions leave connectionInfo null and return kSQLConnectionFailed.
        /// </summary>
        private DBSettingsManagerErrors VerifyDatabaseSettings(SettingsToValidate settings, out ServerValidationInfo connectionInfo)
        {
            connectionInfo = null;
            NsConfigureParameters p = settings._nsParams;
            // The NS account used here comes from settings._nsParams, not from the wizard's stored
            // config.
            SQLAuth sqlAuth = CancelProxy.Wrap(new SQLAuth(p.UseWindowsAuthentication, p.SqlServerName, p.SqlUserName, p.SqlPassword, p.NsUserName, p.NsPassword));
            if (!sqlAuth.VerifyConnection())
            {
                LastError = sqlAuth.Error;
                return DBSettingsManagerErrors.kSQLConnectionFailed;
            }

            // A case-insensitive match against the server's database list decides whether the
            // named database already exists.
            bool dbExists = sqlAuth.Databases.Contains(p.DatabaseName, StringComparer.OrdinalIgnoreCase);
            bool tempdbAutogrow = false;
            // The second argument asks for creation rights when the database doesn't exist yet.
            // tempdb autogrow comes back through the ref flag.
            if (!sqlAuth.VerifyDBPermissions(p.DatabaseName, !dbExists, p.DatabaseTimeout, ref tempdbAutogrow))
            {
                LastError = sqlAuth.Error;
                return DBSettingsManagerErrors.kSQLConnectionFailed;
            }

            string nsVersion = null;
            bool nsAutogrow = false;
            int packageCount = 0;
            // Starts at the acceptable level, so a database whose level is never read keeps a
            // passing value.
            int compatibilityLevel = ServerValidationInfo.AcceptableCompatibilityLevel;
            DBConfiguredProducts configuredProducts = null;
            List<LicenseDbInfo> licenses = new List<LicenseDbInfo>();
            // NS version, configured products and licences are read only for an existing database.
            // A new one keeps a null version, null products and an empty licence list.
            if (dbExists)
            {
                sqlAuth.DetectNSDatabaseVersion(p.DatabaseName, out nsVersion, out nsAutogrow, out packageCount, out compatibilityLevel);
                configuredProducts = sqlAuth.GetConfiguredProductInstallations(p.DatabaseName);
                licenses = sqlAuth.LoadLicenseInstances(p.DatabaseName);
            }

            // CreateNew is set to the opposite of dbExists, so here it is always the inverse of
            // DatabaseExists.
            connectionInfo = new ServerValidationInfo(p.SqlServerName, sqlAuth.DetectedServer, sqlAuth.SQLServerType, p.DatabaseName, dbExists, nsVersion, tempdbAutogrow, nsAutogrow, packageCount, configuredProducts)
            {
                CompatibilityLevel = compatibilityLevel,
                Licenses = licenses,
                CreateNew = !dbExists
            };
            return DBSettingsManagerErrors.kNoErrors;
        }

        /// <summary>
        /// Checks the SQL server.
        /// </summary>
        /// <param name="selectedServerName">Name of the selected server.</param>
        /// <returns></returns>
        private DBSettingsManagerErrors CheckSQLServer(string selectedServerName)
        {
            // When SimRegistry.IRCByPassEnabled is true, the server version check is skipped
            // entirely.
            if (SimRegistry.IRCByPassEnabled())
            {
                return DBSettingsManagerErrors.kNoErrors;
            }

            // Same order as LoadSQLServers: when IsWin2k12OrLaterInstalled is true, WMI is tried
            // first and the network enumerator second; otherwise the reverse.
            bool win2k14orabove = InstallReadinessCheckUtils.IsWin2k12OrLaterInstalled();
            bool validated;
            DBSettingsManagerErrors result;

            if (win2k14orabove)
            {
                result = CheckSQL2012And2014UsingManagementObjects(selectedServerName, out validated);
            }
            else
            {
                result = CheckForSQL2012And2014UsingAPI(selectedServerName, out validated);
            }

            // The second source runs only when the first found no error and did not match the
            // selected server. A real error from the first is returned unchanged. If neither
            // source matches, the result is still kNoErrors, so an unknown server passes this
            // step.
            if (result == DBSettingsManagerErrors.kNoErrors && !validated)
            {
                if (!win2k14orabove)
                {
                    result = CheckSQL2012And2014UsingManagementObjects(selectedServerName, out validated);
                }
                else
                {
                    result = CheckForSQL2012And2014UsingAPI(selectedServerName, out validated);
                }
            }

            return result;
        }

        /// <summary>
        /// Checks the leading major number of a SQL Server version string against platform limits.
        /// "13.0.5026.0" gives "13", which fails on platform 8.0 because it is below 8.1.0, and
        /// passes on 8.1. Majors other than 10 to 14, such as 15 or 16, always pass here.
        /// </summary>
        private DBSettingsManagerErrors ValidateSQLVersionAgainsPlatformVersion(string versionFull)
        {
            // An empty version fails outright rather than passing.
            if (string.IsNullOrEmpty(versionFull))
            {
                return DBSettingsManagerErrors.kUnsupportedSQLForPlatformBelow75;
            }

            // versions e.g. 9.00.5032, third (5032) is the build, with 9.0, we use the first one, so splitting by '.' and just taking the first is our approach
            var version = versionFull.Split('.')[0];

            if (version.Equals("11") && _platformVersion < new Version(7, 5, 0))
            {
                return DBSettingsManagerErrors.kUnsupportedSQLForPlatformBelow75;
            }

            if (version.Equals("12") && _platformVersion < new Version(7, 6, 0))
            {
                return DBSettingsManagerErrors.kUnsupportedSQLForPlatformBelow75;
            }

            if (version.Equals("13") && _platformVersion < new Version(8, 1, 0))
            {
                return DBSettingsManagerErrors.kUnsupportedSQLForPlatformBelow75;
            }

            // Major 10 is refused only above 8.1.9999, so platform 8.1.x passes and 8.5.0 fails.
            if (version.Equals("10") && _platformVersion > new Version(8, 1, 9999))
            {
                return DBSettingsManagerErrors.kUnsupportedSQLForPlatformBelow75;
            }

            if (version.Equals("14") && _platformVersion < new Version(8, 5, 0))
            {
                return DBSettingsManagerErrors.kUnsupportedSQLForPlatformBelow75;
            }

            return DBSettingsManagerErrors.kNoErrors;
        }

        /// <summary>
        /// Looks through the network instances for the one whose server\instance name equals
        /// selectedServerName, ignoring case, and checks its version. validated reports whether a
        /// matching row with a version was found. When none is, the result is kNoErrors with
        /// validated false, which makes CheckSQLServer try the other source.
        /// </summary>
        private DBSettingsManagerErrors CheckForSQL2012And2014UsingAPI(string selectedServerName, out bool validated)
        {
            using (PerformanceLogger.Start("CheckForSQL2012And2014UsingAPI"))
            {
                var sources = SqlDataSourceEnumerator.Instance.GetDataSources().Select("", "ServerName ASC, InstanceName ASC");
                validated = false;
                foreach (DataRow row in sources)
                {
                    // full version is aka the build number, e.g. 9.00.5032; it's the version column from the sql table
                    var fullVersion = string.Empty;
                    if (row["Version"] != DBNull.Value)
                        fullVersion = row["Version"].ToString();

                    // get instance (SQLEXPRESS e.g.) if any
                    var instanceName = "";
                    if (row["InstanceName"] != DBNull.Value)
                        instanceName = "\\" + (string)row["InstanceName"];

                    var fullServerName = (string)row["ServerName"] + instanceName;

                    // A matching row without a version doesn't count, so the search continues to
                    // later rows.
                    if (selectedServerName.ToLowerInvariant().Equals(fullServerName.ToLowerInvariant()) && !string.IsNullOrEmpty(fullVersion))
                    {
                        validated = true;
                        var status = ValidateSQLVersionAgainsPlatformVersion(fullVersion);

                        if (status != DBSettingsManagerErrors.kNoErrors)
                        {
                            return status;
                        }

                        // only validate the selected server
                        break;
                    }
                }

                return DBSettingsManagerErrors.kNoErrors;
            }
        }

        /// <summary>
        /// WMI counterpart of CheckForSQL2012And2014UsingAPI. It sees only local instances, named
        /// as the host name or host\instance.
        /// </summary>
        private DBSettingsManagerErrors CheckSQL2012And2014UsingManagementObjects(string selectedServerName,out bool validated)
        {
            using (PerformanceLogger.Start("CheckSQL2012And2014UsingManagementObjects"))
            {
                var serverDictionary = SQLAuth.DetectLocalSQLServer();
                validated = false;

                foreach (var instanceName in serverDictionary)
                {
                    var detectInfo = instanceName.Value;
                    if (detectInfo.IsInstalled)
                    {
                        var hostname = Dns.GetHostName();
                        var serverInstance = (hostname != string.Empty ? hostname : "localhost");
                        if (instanceName.Key != "MSSQLSERVER" && instanceName.Key.StartsWith("MSSQL$"))
                        {
                            // named instance(s) take the form of ".\\SQLEXPRESS"
                            serverInstance = serverInstance + "\\" + instanceName.Key.Substring(6, instanceName.Key.Length - 6);
                        }

                        // The name must match apart from case, so a selection written as
                        // "localhost" or "." does not match the host-name form built above.
                        if (selectedServerName.ToLowerInvariant().Equals(serverInstance.ToLowerInvariant()) && !string.IsNullOrEmpty(detectInfo.Version))
                        {
                            validated = true;
                            var status = ValidateSQLVersionAgainsPlatformVersion(detectInfo.Version);

                            if (status != DBSettingsManagerErrors.kNoErrors)
                            {
                                return status;
                            }

                            // only validate the selected server
                            break;
                        }
                    }
                }

                return DBSettingsManagerErrors.kNoErrors;
            }
        }

        /// <summary>
        /// Upgrade checks for an existing database; a new database passes at once. On success it
        /// can set two wizard properties, DisabledPackageRefresh and DetectedNsDatabase, without
        /// failing.
        /// </summary>
        private DBSettingsManagerErrors DatabaseVersionsValidation(ServerValidationInfo info)
        {
            #region HotFix Validation
            if (!info.CreateNew)
            {
                // Compatibility level matters only from platform 8.5. A lower level fails with a
                // logged warning and no new LastError.
                if (_platformVersion >= new Version(8, 5, 0) && info.CompatibilityLevel < ServerValidationInfo.AcceptableCompatibilityLevel)
                {
                    LogActivity.ReportWarning(string.Format("Database catalog '{0}' has unsupported compatibility level: '{1}'.", info.RequestedDatabaseName, info.CompatibilityLevel));
                    return DBSettingsManagerErrors.kUnSupportedSQLCompatibilityLevel85;
                }

                // With no NS version the rest is skipped and the database passes; the
                // empty-database check earlier in VerifySettings has already dealt with that case.
                if (!string.IsNullOrEmpty(info.DatabaseNSVersion))
                {
                    // A 6.x schema is refused with its own message, built from the skin's 6.x and
                    // 7.x short names.
                    if (info.DatabaseNSVersion.StartsWith("6"))
                    {
                        LogActivity.ReportWarning(string.Format(@"DatabaseConfigurationView - CredentialsVerified: Database catalog '{0}' (schema version {1}) selected from existing list is a non-supported database", info.RequestedDatabaseName, info.DatabaseNSVersion));
                        LastError = string.Format(UIStrings.Database_Existing_6x, info.RequestedDatabaseName, Environment.NewLine, SimSkin.Current.AppServer6xShortName, SimSkin.Current.AppServer7xShortName);
                        return DBSettingsManagerErrors.kDatabaseAlreadyExists;
                    }
                    if (!info.DatabaseNSVersion.StartsWith("7") && !info.DatabaseNSVersion.StartsWith("8") && !info.DatabaseNSVersion.Equals("EMPTY"))
                    {
                        LogActivity.ReportWarning(string.Format(@"DatabaseConfigurationView - CredentialsVerified: Database catalog '{0}' (schema version {1}) selected from existing list is a non-supported database", info.RequestedDatabaseName, info.DatabaseNSVersion));
                        LastError = string.Format(UIStrings.Database_Existing_Non_Supported, info.RequestedDatabaseName, Environment.NewLine, SimSkin.Current.AppServer7xShortName);
                        return DBSettingsManagerErrors.kUnSupportedSQLCompatibilityLevel;
                    }


                    // When nothing is selected for install, the checks use a selection rebuilt
                    // from the installed list.
                    ProductsCollection selectedPackagesToValidate = SimWizardContext.Current.InstallManager.ComponentsToInstall.Count == 0 ? 
                        DependencyWalker.BuildComponentSelectionFromInstalledListForReconfig() : SimWizardContext.Current.InstallManager.ComponentsToInstall;

                    // Upgrade rules run only when the selection holds one of the upgradable
                    // platform GUIDs.
                    if (DatabaseValidationIsRequired(selectedPackagesToValidate))
                    {
                        var validationResult = DbUpgradeValidation(info, selectedPackagesToValidate);

                        if (validationResult != DBSettingsManagerErrors.kNoErrors)
                        {
                            return validationResult;
                        }
                    }

                    //check we will require  to disable full classic pushingc
                    if (selectedPackagesToValidate.Contains(new Guid("E864554C-47CB-4000-A22E-2C30FAD62215"))
                        || selectedPackagesToValidate.Contains(new Guid("C357AA1D-0174-4E1D-93BE-6C2E7C217B13"))
                        || selectedPackagesToValidate.Contains(new Guid("98A56771-5E89-4BF2-BAD4-C685B6103945")))
                    {
                        // With any of the three GUIDs above selected and more than
                        // LargePackageCount packages, so 301 or more, the DisabledPackageRefresh
                        // wizard property is set to true. Validation still passes.
                        if (info.PackageCount > LargePackageCount)
                        {
                            LogActivity.ReportWarning(string.Format(@"DatabaseConfigurationView - Post-connection validation: Database catalog '{0}' (schema version {1}) selected from existing list has a large number of packages defined. Package refresh will be disabled before upgrade (this will need to be manually re-enabled after the upgrade).", info.RequestedDatabaseName, info.DatabaseNSVersion));
                            SimWizardContext.Current.Properties["DisabledPackageRefresh"] = true;

                        }
                    }

                    // Set only for versions above 7.1.0. "7.1.8400.0" qualifies, while "7.1"
                    // parses with an undefined build and counts as below 7.1.0, so it does not.
                    if (!string.IsNullOrEmpty(info.DatabaseNSVersion) && info.DatabaseNSVersion!= "EMPTY" && new Version(info.DatabaseNSVersion) > new Version("7.1.0"))
                    {
                        SimWizardContext.Current.Properties["DetectedNsDatabase"] = true;
                    }
                }
            }
            return DBSettingsManagerErrors.kNoErrors;
            #endregion
        }

        /// <summary>
        /// Refuses SQL Server types the platform version can't use, then a request to create over
        /// an existing name. Each rule is an independent if that returns on its own, and none of
        /// the version rules sets LastError.
        /// </summary>
        private DBSettingsManagerErrors SQLValidation(ServerValidationInfo info)
        {
            // Same registry bypass as CheckSQLServer. It skips every rule here, including the
            // existing-name check.
            if (SimRegistry.IRCByPassEnabled())
            {
                return DBSettingsManagerErrors.kNoErrors;
            }

            #region SQL Version Validation
            // SQL 2000 and an undetected type fail for every platform, even a null one.
            if (info.SqlServerType == SqlServerType.SQLServer2000 || info.SqlServerType == SqlServerType.Unknown)
            {
                LogActivity.ReportWarning(string.Format(@"DatabaseConfigurationView - CredentialsVerified: Unsupported Sql Database Version Found during Credential Verification"));
                return DBSettingsManagerErrors.kUnsupportedSQLVersion;
            }

            // From platform 7.6, SQL 2005 in either edition is refused.
            if (_platformVersion != null &&

                _platformVersion >= new Version(7, 6, 0))
            {
                if (info.SqlServerType == SqlServerType.SQLServer2005 || info.SqlServerType == SqlServerType.SQLServer2005Express)
                {
                    LogActivity.ReportWarning(string.Format(@"DatabaseConfigurationView - CredentialsVerified: Unsupported Sql Database Version Found during Credential Verification"));
                    return DBSettingsManagerErrors.kUnsupportedSQLForPlatformBelow75;
                }
            }

            // we should not permit these databases with 7.5/Orion
            if (_platformVersion != null &&
                _platformVersion < new Version(7, 6, 0))
            {
                    // Below 7.6, SQL 2014 in either edition is refused.
                    if (info.SqlServerType == SqlServerType.SQLServer2014
                        || info.SqlServerType == SqlServerType.SQLServer2014Express)
                    {
                        LogActivity.ReportWarning(string.Format(@"DatabaseConfigurationView - CredentialsVerified: Unsupported Sql Database Version Found during Credential Verification"));
                        return DBSettingsManagerErrors.kUnsupportedSQLForPlatformBelow75;
                    }
            }

            // if sqldb version is not supported by the platform (non 8.1) then show correct error... SQL2016 can go up to 8.1 platform
            if (_platformVersion != null && _platformVersion < new Version(8, 1, 0))
            {
                // Below 8.1, SQL 2016 in either edition is refused, for example on platform 8.0.
                if (info.SqlServerType == SqlServerType.SQLServer2016
                    || info.SqlServerType == SqlServerType.SQLServer2016Express)
                {
                    LogActivity.ReportWarning(string.Format(@"DatabaseConfigurationView - CredentialsVerified: Unsupported Sql Database Version Found during Credential Verification"));
                    return DBSettingsManagerErrors.kUnsupportedSQLForPlatformBelow75;
                }
            }

            // if sqldb version is not supported by the platform (> 8.1) then show correct error... SQL2016 exists for 8.1, but not with 2008
            if (_platformVersion != null
                && _platformVersion > new Version(8, 1, 9999)
                && info.SqlServerType == SqlServerType.SQLServer2008)
            {
                // Above 8.1.9999 the SQLServer2008 type is refused; 8.1.x platforms still accept
                // it.
                LogActivity.ReportWarning(string.Format(@"DatabaseConfigurationView - CredentialsVerified: Unsupported Sql Database Version Found during Credential Verification"));
                return DBSettingsManagerErrors.kUnsupportedSQLForPlatformBelow75;
            }

            // if sqldb version is not supported by the platform (non 8.5) then show correct error... SQL2017 can go up to 8.5 platform
            if (_platformVersion != null && _platformVersion < new Version(8, 5, 4400))
            {
                // Below 8.5.4400, SQL 2017 is refused, for example on platform 8.5.3073.
                if (info.SqlServerType == SqlServerType.SQLServer2017
                    || info.SqlServerType == SqlServerType.SQLServer2017Express)
                {
                    LogActivity.ReportWarning(string.Format(@"DatabaseConfigurationView - CredentialsVerified: Unsupported Sql Database Version Found during Credential Verification"));
                    return DBSettingsManagerErrors.kUnsupportedSQLForPlatformBelow75;
                }
            }

            // if sqldb version is not supported by the platform (non 8.5.5300 being release date 26-09-2019) then show correct error... SQL2019 can go up to 8.5 platform
            if (_platformVersion != null && _platformVersion < new Version(8, 5, 5300))
            {
                // Below 8.5.5300, SQL 2019 is refused, so 8.5.4400 accepts SQL 2017 but not 2019.
                if (info.SqlServerType == SqlServerType.SQLServer2019
                    || info.SqlServerType == SqlServerType.SQLServer2019Express)
                {
                    LogActivity.ReportWarning(string.Format(@"DatabaseConfigurationView - CredentialsVerified: Unsupported Sql Database Version Found during Credential Verification"));
                    return DBSettingsManagerErrors.kUnsupportedSQLForPlatformBelow75;
                }
            }

            // if sqldb version is not supported by the platform (non 8.7) then show correct error... SQL2022 can go up to 8.7 platform
            if (_platformVersion != null && _platformVersion < new Version(8, 7, 1000))
            {
                // Below 8.7.1000, SQL 2022 is refused.
                if (info.SqlServerType == SqlServerType.SQLServer2022
                    || info.SqlServerType == SqlServerType.SQLServer2022Express)
                {
                    LogActivity.ReportWarning(string.Format(@"DatabaseConfigurationView - CredentialsVerified: Unsupported Sql Database Version Found during Credential Verification"));
                    return DBSettingsManagerErrors.kUnsupportedSQLForPlatformBelow75;
                }
            }
            // if sqldb version is not supported by the platform (non 8.7) then show correct error... SQL2012 won't go up to 8.7 platform
            if (_platformVersion != null && _platformVersion >= new Version(8, 7, 1000))
            {
                // From 8.7.1000, the SQLServer2012 type is refused; this rule tests only that enum
                // value.
                if (info.SqlServerType == SqlServerType.SQLServer2012) 
                {
                    LogActivity.ReportWarning(string.Format(@"DatabaseConfigurationView - CredentialsVerified: Unsupported Sql Database Version Found during Credential Verification"));
                    return DBSettingsManagerErrors.kUnsupportedSQLForPlatformBelow75;
                }
            }
            #endregion

            // The version rules have passed. A new-database request must not reuse an existing
            // name, and this path does set LastError.
            if (info.CreateNew && info.DatabaseExists)
            {
                LogActivity.ReportWarning(string.Format(@"DatabaseConfigurationView - CredentialsVerified: Database catalog '{0}' specified for creation already exists in specified database", info.RequestedDatabaseName));
                LastError = string.Format(UIStrings.Database_Name_Already_Exists, info.RequestedDatabaseName, Environment.NewLine);

                return DBSettingsManagerErrors.kDatabaseAlreadyExists;
            }

            return DBSettingsManagerErrors.kNoErrors;
        }

        /// <summary>
        /// Classifies an existing database by its NS version. From platform 7.6, EMPTY or a missing
        /// version means an empty database. Below 7.6, a missing version is refused as a foreign
        /// database, while EMPTY passes unchanged.
        /// </summary>
        private DBSettingsManagerErrors CheckForEmptyOrNonBrarezaDB(ServerValidationInfo info)
        {
            // A database to be created has no content to classify.
            if (info.CreateNew)
            {
                return DBSettingsManagerErrors.kNoErrors;
            }

            if (!string.IsNullOrEmpty(info.DatabaseNSVersion) && (info.DatabaseNSVersion.Equals("EMPTY")) && _platformVersion != null &&
                _platformVersion >= new Version(7, 6, 0))
            {
                return DBSettingsManagerErrors.kDatabseEmpty;
            }

            if (string.IsNullOrEmpty(info.DatabaseNSVersion))
            {
                if (_platformVersion != null && (_platformVersion >= new Version(7, 6, 0)))
                {
                    return DBSettingsManagerErrors.kDatabseEmpty;
                }
                else
                {
                    // This is the only path in this method that sets LastError.
                    LogActivity.ReportWarning(string.Format(@"DatabaseConfigurationView - CredentialsVerified: Database catalog '{0}', selected from existing list is a non-Brareza database", info.RequestedDatabaseName));
                    LastError = string.Format(UIStrings.Database_Existing_Non_Brareza, info.RequestedDatabaseName, Environment.NewLine, SimSkin.Current.AppServer7xShortName);

                    return DBSettingsManagerErrors.kDatabase_Existing_Non_Brareza;
                }
            }
            return DBSettingsManagerErrors.kNoErrors;
        }

        /// <summary>
        /// Reports only the SQLServer2005Express type. VerifySettings asks about it only when the
        /// server name didn't already raise the Express warning.
        /// </summary>
        private DBSettingsManagerErrors CheckForSQL2005Express(ServerValidationInfo info)
        {
            // if it is a SQL 2005 Express databse then display an error mesage
            if (info.SqlServerType != SqlServerType.SQLServer2005Express)
            {
                return DBSettingsManagerErrors.kNoErrors;
            }

            LogActivity.ReportWarning(string.Format(@"DatabaseConfigurationView - CredentialsVerified: SQLExpress Database Found during Credential Verification"));

            return DBSettingsManagerErrors.kSQLExpressDetected;
        }

        /// <summary>
        /// Normalises a server string to server[,port][\instance] with a three-state character
        /// scan. Parts may come in either order: "SRV\INST,1433" becomes "SRV,1433\INST". A port
        /// that isn't an int is dropped, so "SRV,abc" gives "SRV". An empty input gives an empty
        /// string.
        /// </summary>
        internal static string EnsureProperSqlServerNameFormat(string serverName)
        {
            StringBuilder sb = new StringBuilder();
            // The scan starts in the server state. From it, a backslash moves to the instance
            // state and a comma to the port state.
            string state = "server";

            StringBuilder server = new StringBuilder();
            StringBuilder port = new StringBuilder();
            StringBuilder instance = new StringBuilder();

            foreach(char c in serverName)
            {
                if (state == "port")
                {
                    // In the port state only a backslash ends the port. A second comma stays in
                    // the port text and then fails the parse, so "SRV,1433,1" gives "SRV".
                    if (c == '\\')
                    {
                        state = "instance";
                    }
                    else
                    {
                        port.Append(c);
                    }
                }
                else if (state == "instance")
                {
                    // In the instance state only a comma ends the instance, so a second backslash
                    // stays part of the instance name.
                    if (c == ',')
                    {
                        state = "port";
                    }
                    else
                    {
                        instance.Append(c);
                    }
                }
                else if (state == "server")
                {
                    if (c == '\\' || c == ',')
                    {
                        if (c == '\\')
                        {
                            state = "instance";
                        }
                        if (c == ',')
                        {
                            state = "port";
                        }
                    }
                    else
                    {
                        server.Append(c);
                    }
                }
            }

            if (server.Length != 0)
            {
                sb.Append(server);
            }

            if (port.Length != 0)
            {
                int portNumber;
                // TryParse only decides whether the port is kept; the original text is appended.
                // Whitespace or a sign that TryParse allows, as in " 1433", stays in the output.
                if (Int32.TryParse(port.ToString(), out portNumber))
                {
                    sb.Append(String.Format(",{0}", port));
                }
            }

            // The instance is always written last, after any port, whatever order the input used.
            if (instance.Length != 0)
            {
                sb.Append(@"\" + instance);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Quick check of the detected SQL type against the platform, used before listing
        /// databases. Unknown appears in the first three tests, which together cover every platform
        /// version, so an Unknown type always fails unless the bypass is on.
        /// </summary>
        private bool IsSQLVersionValid(SQLAuth sqlauth)
        {

            // Same registry bypass as SQLValidation.
            if (SimRegistry.IRCByPassEnabled())
            {
                return true;
            }

            if (sqlauth.SQLServerType == SqlServerType.SQLServer2005 || sqlauth.SQLServerType == SqlServerType.SQLServer2005Express || sqlauth.SQLServerType == SqlServerType.Unknown)
            {
                if ( _platformVersion >= new Version(7, 6, 0)) //7.6 does not support sql express 2005
                {
                    return false;
                }
            }

            // SQL 2012 is supported until 8.5. From ITMS 8.5 SP1 (8.5.4400) onwards SQL 2012 won't be supported platform itself, below condition will not hit high--i.e 8.5 RU3 and onwards, not a valid condition
            if (sqlauth.SQLServerType == SqlServerType.SQLServer2012 || sqlauth.SQLServerType == SqlServerType.SQLServer2012Express || sqlauth.SQLServerType == SqlServerType.Unknown)
            {
                if (_platformVersion < new Version(7, 5, 0))
                {
                    return false;
                }
            }
            if (sqlauth.SQLServerType == SqlServerType.SQLServer2014 || sqlauth.SQLServerType == SqlServerType.SQLServer2014Express || sqlauth.SQLServerType == SqlServerType.Unknown)
            {
                if (_platformVersion < new Version(7, 6, 0))
                {
                    return false;
                }
            }

            // SQL 2008 is allowed for <= ITMS 8.1.9999 only. From ITMS 8.5 SP1 (8.5.4400) onwards SQL 2008 won't be supported platform itself,below condition will not hit high--i.e 8.5
            //From Mustang 87 onwards DB creation is not supported with SQL2008 also as our platform package clean-up activity removed SQL2008 also
            if (sqlauth.SQLServerType == SqlServerType.SQLServer2008 || sqlauth.SQLServerType == SqlServerType.SQLServer2008Express)
            {
                // From platform 8.1, SQL 2008 is judged by its version string. Major 10 with a
                // platform above 8.1.9999, such as 8.5.0, fails, and an empty DetectedVersion
                // fails too.
                if (_platformVersion >= new Version(8, 1, 0))
                {
                    return ValidateSQLVersionAgainsPlatformVersion(sqlauth.DetectedVersion) == DBSettingsManagerErrors.kNoErrors;
                }
            }

            // Every other type, such as SQL 2016 to 2022, passes here; SQLValidation holds the
            // finer per-version rules.
            return true;
        }

        #endregion

    }
}
