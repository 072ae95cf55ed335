/*
 * Builds the lists of backup and restore entries shown by the installation wizard and turns the
 * user's choice into the wizard's recovery selection. Initialize sets the mode and clears disabled
 * providers, so RegisterDisabledProvider must follow it and precede GetBackupRestoreItems, which
 * reads them while loading. GetBackupRestoreItems fills _loadedEntities from earlier
 * RegisterKMSBackup calls, the available backup providers, a KMS archive or info.xml backup
 * folders, depending on the mode. ItemSelected and ItemUnSelected keep one entity per provider
 * choosable, and FinalizeSelection writes the chosen entities into the shared RecoveryContent that
 * DetectVitalRestoreContent later inspects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Threading;
using System.Windows.Interop;
using System.Xml;
using Brareza.NS.StandardItems.Backup.Common;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.Helpers;
using Alvovio.Installation.InstallClasses.Utils;
using Alvovio.Installation.Logging;
using Alvovio.Installation.Properties;
using Alvovio.Installation.Xml;

namespace Alvovio.Installation.Model
{
    internal class BackupRestoreSelectionManager
    {
        /// <summary>
        /// A directory counts as one backup to load only when this file exists directly inside it.
        /// </summary>
        private const string InfoXml = "info.xml";

        /// <summary>
        /// Picks the source that GetBackupRestoreItems loads from, and is copied onto every
        /// RecoveryContentSelection that FinalizeSelection creates.
        /// </summary>
        internal enum ManagerMode
        {
            kKMSRestore,
            kKMSBackup,
            kRestore,
            kBackup
        }

        internal List<BackupRestoreEntity> _loadedEntities = new List<BackupRestoreEntity>();
        /// <summary>
        /// Filled only by RegisterKMSBackup, and Initialize does not clear it, so registrations
        /// accumulate across modes; kKMSBackup loads a copy of it.
        /// </summary>
        private readonly List<BackupRestoreEntity> _kmsBackupsEntities = new List<BackupRestoreEntity>();
        private readonly List<DisabledProvider> _disabledProviders = new List<DisabledProvider>();
        /// <summary>
        /// The operation receives a candidate password, and the wrapper decides what to return:
        /// GetRestoreKMSItems casts the result to SecureString, while LoadNSBackupEntity casts it
        /// to BackupLoadingResponse.
        /// </summary>
        public delegate Object DecryptionRequiredOperation(Func<SecureString, object> operation, string filePath);

        /// <summary>
        /// Pairs a disabled guid with the reason text that LoadEntityFromNode appends to entity
        /// names and descriptions.
        /// </summary>
        private class DisabledProvider
        {
            public Guid _provider;
            public string _reason;
        }

        private ManagerMode Mode { get; set; }

        internal void Initialize(ManagerMode mode)
        {
            Mode = mode;
            _disabledProviders.Clear();
        }

        internal void RegisterDisabledProvider(Guid providerGuid, string reason)
        {
            _disabledProviders.Add(new DisabledProvider
            {
                _provider = providerGuid,
                _reason = reason
            });
        }

        /// <summary>
        /// Builds a warning listing web configuration and settings content found in the current
        /// recovery selection, and returns true only when at least one line was added.
        /// </summary>
        internal static bool DetectVitalRestoreContent(out string sProcessesMsg)
        {
            sProcessesMsg = string.Empty;

            //If restored content is backup of several file we should not warn about restarting NS service
            if (
                SimWizardContext.Current.InstallManager.RecoveryContent.IsBackupCollection)
            {
                return false;
            }

            var contentWebConfiguration = new Guid("7ac18aa1-7cf2-41c6-8783-2b1395b3aebe");
            var contentSettings = new Guid("74b63f6a-cb9c-4665-ae4f-c6abef3faa64");

            // Find yields null for each selection lacking the content, so the list has one slot
            // per selection and may hold nulls.
            var itemsWebConfig = (from x in SimWizardContext.Current.InstallManager.RecoveryContent
                                  select x.ContentList.Find(c => c.ContentData.ContentId == contentWebConfiguration)).ToList();

            var itemsSettingsConfigFile = (from x in SimWizardContext.Current.InstallManager.RecoveryContent
                                           select x.ContentList.Find(c => c.ContentData.ContentId == contentSettings)).ToList();

            // Only the first selection is examined. For example, with two selections where only
            // the second holds the settings content, slot 0 is null and nothing is appended.
            if (itemsWebConfig.Any() && itemsWebConfig[0] != null)
            {
                sProcessesMsg += string.Format(UIStrings.CloseNsWarningItemTemplate, Environment.NewLine, "❏", itemsWebConfig[0].ContentData.ContentDescription);
            }

            if (itemsSettingsConfigFile.Any() && itemsSettingsConfigFile[0] != null)
            {
                sProcessesMsg += string.Format(UIStrings.CloseNsWarningItemTemplate, Environment.NewLine, "❏", itemsSettingsConfigFile[0].ContentData.ContentDescription);
            }

            return !string.IsNullOrEmpty(sProcessesMsg);
        }

        /// <summary>
        /// Replaces RecoveryContent on every call, so an earlier finalization is discarded. Each
        /// entity with at least one selected Content becomes one selection carrying only its
        /// selected contents; an entity's own password and SourcePath take precedence over the
        /// arguments, which serve as fallbacks.
        /// </summary>
        internal void FinalizeSelection(ICollection<BackupRestoreEntity> collection, SecureString password, string location)
        {
            SimWizardContext.Current.InstallManager.RecoveryContent = new RecoveryContentCollection();
            foreach (var selectedItem in collection)
            {
                if (selectedItem.Selected)
                {
                    SimWizardContext.Current.InstallManager.RecoveryContent.Add(new RecoveryContentSelection
                    {
                        Mode = Mode,
                        GroupGuid = selectedItem.GroupId,
                        AccessPassword = selectedItem.AccessPassword ?? password,
                        ProviderName = selectedItem.Name,
                        Repository = selectedItem.SourcePath ?? location,
                        Providers = new List<Guid>
                                    {
                                        selectedItem.ProviderId
                                    },
                        ContentList = selectedItem.ContentList.Where(x => x.Selected).ToList()
                    });
                }
            }
        }

        /// <summary>
        /// Matches the Selected rule of the entity: any selected Content in any entity counts.
        /// </summary>
        internal static bool IsAnyItemSelected(IEnumerable<BackupRestoreEntity> collection)
        {
            foreach (var item in collection)
            {
                if (item.Selected)
                {
                    return true;
                }
            }
            return false;
        }

        internal bool IsItemSelectionEnabled(BackupRestoreEntity item)
        {
            return item.Selectable;
        }

        internal bool IsItemSelected(BackupRestoreEntity item)
        {
            return item.Selected;
        }

        /// <summary>
        /// With processAllContent set, every Content of the item is selected. All other entities
        /// with the same ProviderId then become unselectable, so one provider cannot be chosen from
        /// two backups at once. For example, when three loaded backups each contain provider P,
        /// choosing P in one disables P in the other two.
        /// </summary>
        internal void ItemSelected(BackupRestoreEntity selectedItem, bool processAllContent, ICollection<BackupRestoreEntity> collection)
        {
            if (processAllContent)
            {
                selectedItem.Select();
            }

            foreach (var entity in collection)
            {
                // ReferenceEquals keeps the chosen item itself selectable, even though it shares
                // the ProviderId.
                if (entity.ProviderId == selectedItem.ProviderId && !ReferenceEquals(selectedItem, entity))
                {
                    entity.Selectable = false;
                }
            }
        }

        /// <summary>
        /// Mirrors ItemSelected: every entity with the same ProviderId, the item itself included,
        /// becomes selectable again.
        /// </summary>
        internal void ItemUnSelected(BackupRestoreEntity unselectedItem, bool processAllContent, ICollection<BackupRestoreEntity> collection)
        {
            if (processAllContent)
            {
                unselectedItem.Unselect();
            }

            foreach (var entity in collection)
            {
                if (entity.ProviderId == unselectedItem.ProviderId)
                {
                    entity.Selectable = true;
                }
            }
        }

        /// <summary>
        /// Each mode replaces _loadedEntities with a freshly built list; location and the wrapper
        /// are used only by the two restore modes.
        /// </summary>
        internal void GetBackupRestoreItems(string location, DecryptionRequiredOperation operationWrapper)
        {
            if (Mode == ManagerMode.kKMSBackup)
            {
                // A copy is taken, so later RegisterKMSBackup calls do not change the loaded list.
                _loadedEntities = new List<BackupRestoreEntity>(_kmsBackupsEntities);
            }

            if (Mode == ManagerMode.kBackup)
            {
                _loadedEntities = GetAvailableBackupContent();
            }

            if (Mode == ManagerMode.kKMSRestore)
            {
                _loadedEntities = GetRestoreKMSItems(location, operationWrapper);
            }

            if (Mode == ManagerMode.kRestore)
            {
                _loadedEntities = GetRestoreNSItems(location, operationWrapper);
            }
        }

        /// <summary>
        /// An empty location yields an empty list. If the location itself holds info.xml, only that
        /// backup is loaded; otherwise each immediate subdirectory holding info.xml is loaded in
        /// turn. Any exception is logged, and the entities gathered so far are returned.
        /// </summary>
        private List<BackupRestoreEntity> GetRestoreNSItems(string location, DecryptionRequiredOperation operationWrapper)
        {
            var entities = new List<BackupRestoreEntity>();

            if (string.IsNullOrEmpty(location))
            {
                return entities;
            }

            try
            {
                using (var progress = Progress.GetProgress(1, null))
                {
                    //Directory is a standard backup location
                    if (File.Exists(Path.Combine(location, InfoXml)))
                    {
                        progress.SetCurrent(10);
                        LoadNSBackupEntity(location, operationWrapper, entity => entities.Add(entity));

                        progress.SetCurrent(100);
                        return entities;
                    }

                    //When providing custom location for backup we'll get the location that contains several locations that contain info.xml
                    var directories = Directory.EnumerateDirectories(location).ToList();

                    var progressItem = 0;
                    foreach (var directory in directories)
                    {
                        if (File.Exists(Path.Combine(directory, InfoXml)))
                        {
                            LoadNSBackupEntity(directory, operationWrapper, entity => entities.Add(entity));
                        }

                        progressItem++;
                        // Integer division happens first: with 3 directories the steps are 33, 66
                        // and 99, and with more than 100 directories 100 / Count is 0, so progress
                        // stays at 0. An empty directory list skips the loop, so no division by
                        // zero occurs.
                        progress.SetCurrent(100 / directories.Count * progressItem);
                    }
                }
            }
            catch (Exception exception)
            {
                LogActivity.ReportException(LogActivity.SEVERITY_WARNING, "Failed to load list of backup providers.", exception);
            }
            return entities;
        }

        /// <summary>
        /// Blocks until the decryption wrapper has produced the backup description XML, then parses
        /// it and passes entities for the first provider group to add. The returned password and
        /// this directory path are stored on each entity, which lets FinalizeSelection prefer them
        /// over its arguments. Failures are logged and add nothing.
        /// </summary>
        private void LoadNSBackupEntity(string xmlPath, DecryptionRequiredOperation operationWrapper, Action<BackupRestoreEntity> add)
        {
            try
            {
                //The loading is done in separate thread in order to resolve issue with task scheduling algorithm.
                //It might detect this task as non-UI blocking hence it would make worse the lagging.
                //User might move the mouse and the controls of the UI would be processed out of sync.
                BackupLoadingResponse result = null;
                var thread = new Thread(() =>
                                       {
                                           // The lambda converts the SecureString offered by the
                                           // wrapper with Utils.GetPassword before asking for the
                                           // restore data; result is written on the worker thread.
                                           result = operationWrapper(password => ReflectionProxy.Instance.GetNSDataToRestore(xmlPath, Utils.GetPassword(password)), xmlPath) as BackupLoadingResponse;
                                       });
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                // Join makes the load synchronous, so result is complete before it is read below.
                thread.Join();

                if (result == null || string.IsNullOrEmpty((string)result.ResultingObject))
                {
                    LogActivity.ReportWarning("Failed to load backup information from '" + xmlPath + "'");
                    return;
                }

                var doc = new XmlDocument();
                // With no resolver, external resources referenced by the loaded XML are not
                // fetched.
                doc.XmlResolver = null;
                doc.LoadXml((string)result.ResultingObject);
                var providersListToRestore = SerializationHelper.FromXMLProvidersContent(doc);

                if (providersListToRestore == null || !providersListToRestore.Any())
                {
                    LogActivity.ReportWarning("Empty list of backup providers returned.");
                    return;
                }

                // Only the first group in the backup description is turned into entities.
                LoadEntityFromNode(providersListToRestore.First(), add, false, result.Password, xmlPath);
            }
            catch (Exception exception)
            {
                LogActivity.ReportException("Failed to load list of backup providers.", exception);
            }
        }

        internal static Guid SMFDataProvidersGroup = new Guid("cac21a0d-359a-42cb-a2e0-a38c3d1ef4eb");

        /// <summary>
        /// The entity gets one Content already selected and is not selectable, so it always counts
        /// as selected and FinalizeSelection includes it whenever the list holding it is finalized.
        /// </summary>
        internal void RegisterKMSBackup(string backedupFile)
        {
            var entity = new BackupRestoreEntity
            {
                CreationTime = File.GetCreationTime(backedupFile),
                Name = UIStrings.KMSData,
                Description = UIStrings.KMSData,
                Type = BackupRestoreEntity.PredefinedTypes.KMSFile,
                Selectable = false
            };

            entity.ContentList.Add(
                new Content(){ContentData = new ProviderContent()
                {
                    ContentDescriptionShort = backedupFile,
                    ContentDescription = backedupFile
                }, 
                Selected = true});

            _kmsBackupsEntities.Add(entity);
        }

        /// <summary>
        /// Accepts only a location ending in .zip, .adb or .kms, ignoring case; for example,
        /// Data.KMS is checked, while data.bak yields an empty list. Validation runs through the
        /// wrapper on a joined STA thread, and an entity is created only when the wrapper returns a
        /// non-null password.
        /// </summary>
        private static List<BackupRestoreEntity> GetRestoreKMSItems(string location, DecryptionRequiredOperation operationWrapper)
        {
            var entities = new List<BackupRestoreEntity>();

            if (string.IsNullOrEmpty(location))
            {
                return entities;
            }

            if(!location.EndsWith(".zip", StringComparison.InvariantCultureIgnoreCase) &&
                !location.EndsWith(".adb", StringComparison.InvariantCultureIgnoreCase) &&
                    !location.EndsWith(".kms", StringComparison.InvariantCultureIgnoreCase))
            {
                return entities;
            }

            SecureString accessPassword = null;

            var thread = new Thread(() =>
                                    {
                                        var manager = new KMSManager();

                                        accessPassword =
                                            (SecureString)
                                            operationWrapper(password =>
                                                {
                                                    string errorMsg;
                                                    // PerformValidation checks the password against the
                                                    // file, and its outcome and error text are handed
                                                    // back to the wrapper as a KMSValidationResponse.
                                                    var bResult = manager.PerformValidation(location, password,
                                                                                            out errorMsg);
                                                    return new KMSValidationResponse()
                                                              {ErrorMsg = errorMsg, Result = bResult};
                                                }, location);
                                    });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();

             // A null return from the wrapper leaves the list empty, so the caller sees no KMS
             // entry.
             if(accessPassword != null)
             {
                 var entity = new BackupRestoreEntity
                 {
                     CreationTime = File.GetCreationTime(location),
                     AccessPassword = accessPassword,
                     Name = UIStrings.KMSData,
                     Description = UIStrings.KMSData,
                     Type = BackupRestoreEntity.PredefinedTypes.KMSFile,
                     Selectable = false
                 };

                 entity.ContentList.Add(
                     new Content
                     {
                         ContentData = new ProviderContent
                                          {
                                              ContentDescription = location,
                                              ContentDescriptionShort = location
                                          },
                         Selected = true
                     });

                 entities.Add(entity);
             }
            return entities;
        }

        /// <summary>
        /// Creates one entity per provider in the group, with every Content starting unselected.
        /// The disabled lookup compares registered guids with the group's GroupGuid, so one
        /// registration disables every provider of that group. A disabled entity is not selectable
        /// and has the reason appended after a space; for example, name Settings with reason (busy)
        /// becomes Settings (busy).
        /// </summary>
        private void LoadEntityFromNode(ProvidersGroupDescription description, Action<BackupRestoreEntity> add, bool backup, SecureString password = null, string xmlPath = null)
        {
            if (!description.ProviderDataDescriptions.Any())
            {
                return;
            }

            foreach (var provider in description.ProviderDataDescriptions)
            {
                var disabled = _disabledProviders.FirstOrDefault(x => x._provider == description.GroupGuid);

                var entity = new BackupRestoreEntity
                {
                    Selectable = disabled == null,
                    SourcePath = xmlPath,
                    AccessPassword = password,
                    CreationTime = description.CreationTime,
                    Type = backup ? BackupRestoreEntity.PredefinedTypes.BackupProvider : BackupRestoreEntity.PredefinedTypes.RestoreProvider,
                    GroupId = description.GroupGuid,
                    ProviderId = provider.Provider,
                    Name = provider.Name + (disabled != null ? " " + disabled._reason : string.Empty),
                    Description = provider.Description + (disabled != null ? " " + disabled._reason : string.Empty)
                };

                foreach (var providerContent in provider.ProviderContentList)
                {
                    entity.ContentList.Add(
                        new Content
                        {
                            ContentData = providerContent
                        });
                }

                add(entity);
            }
        }

        /// <summary>
        /// Unlike a restore, every provider group returned is loaded, and no password or source
        /// path is attached. An empty provider string, an empty group list or an exception yields
        /// an empty or partial list after a log entry.
        /// </summary>
        private List<BackupRestoreEntity> GetAvailableBackupContent()
        {
            var entities = new List<BackupRestoreEntity>();

            try
            {
                var providersList = ReflectionProxy.Instance.GetAvailableBackupProviders();
                if (string.IsNullOrEmpty(providersList))
                {
                    LogActivity.ReportWarning("Could not load list of backup providers.");
                    return entities;
                }

                var doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(providersList);

                var providersListToBackup = SerializationHelper.FromXMLProvidersContent(doc);
                if (providersListToBackup == null || !providersListToBackup.Any())
                {
                    LogActivity.ReportWarning("Empty list of backup providers returned.");
                    return entities;
                }

                foreach (var providerGroup in providersListToBackup)
                {
                    LoadEntityFromNode(providerGroup, entity => entities.Add(entity), true);
                }
            }
            catch (Exception exception)
            {
                LogActivity.ReportException("Failed to load list of backup providers.", exception);
            }
            return entities;
        }

        /// <summary>
        /// Returns an empty string when the actual version is below Utils.Smp85Ru2Version;
        /// otherwise the current repository path is obtained through ReflectionProxy.
        /// </summary>
        internal string GetRepositoryPath()
        {
            if (Utils.GetActualSMPVersion(true) < Utils.Smp85Ru2Version)
            {
                return string.Empty;
            }

            return ReflectionProxy.Instance.GetCurrentRepositoryPath();
        }
        
        public static readonly int NFYSVR_E_KMS_ENCYRYPTION_KEY_MISSING = -2146996211;
        /// <summary>
        /// Returns false, with errorCode 0, for null or empty text and for text not containing
        /// &lt;error. Otherwise it returns true and reads the number attribute of the root error
        /// element as hexadecimal, so FFFFFFFE gives -2 and 1A gives 26. Any parsing failure is
        /// logged and sets errorCode to -1 while still returning true.
        /// </summary>
        internal static bool FailureXML(string xml, out int errorCode)
        {
            errorCode = 0;
            if (string.IsNullOrEmpty(xml))
            {
                return false;
            }

            if (!xml.Contains("<error"))
            {
                return false;
            }

            try
            {
                var doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(xml);

                var node = doc.SelectSingleNode("error");
                var attribute = Validator.GetRequiredAttribute(node, "number");
                var hex = Validator.GetInnerTextType<string>(attribute, false, null);
                errorCode = Convert.ToInt32(hex, 16);
            }
            catch (Exception exception)
            {
                LogActivity.ReportException("Failed to load error code.", exception);
                errorCode = -1;
            }

            return true;
        }
    }
    /// <summary>
    /// Carries the outcome of KMSManager.PerformValidation from the validation lambda to the
    /// decryption wrapper.
    /// </summary>
    public class KMSValidationResponse
    {
        public string ErrorMsg { get; set; }
        public bool Result { get; set; }
    }

    /// <summary>
    /// ResultingObject is cast to a string of backup description XML by LoadNSBackupEntity.
    /// Password is the one that the wrapper accepted, and it is stored on each loaded entity.
    /// </summary>
    public class BackupLoadingResponse
    {
        public object ResultingObject { get; set; }
        public SecureString Password { get; set; }
    }
}
