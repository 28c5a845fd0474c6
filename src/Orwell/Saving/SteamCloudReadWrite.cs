using Steamworks;
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;
using UnityEngine;

namespace Orwell.Saving
{
    /// <summary>
    /// Most methods first require SteamManager.Initialized and otherwise do nothing or return null,
    /// 0 or false.
    /// </summary>
    public static class SteamCloudReadWrite
    {
        public static void WriteSessionToSteamFolder(SaveGame session,
                                                     string savegameName)
        {
            // A null session writes nothing.
            if (session == null)
            {
                return;
            }

            if (SteamManager.Initialized)
            {
                // prepare to serialize into backup file
                session.OnBeforeSerialize();
                
                // turn updated session into byte array
                // save it to disk in the savegame folder
                byte[] savegameBytes = ObjectToByteArray(session);
                // A failed write is only logged, with the quota as a hint; the caller is not told.
                if (SteamRemoteStorage.FileWrite(savegameName,
                                                 savegameBytes,
                                                 savegameBytes.Length))
                {
                    Debug.Log("Savegame successfully written via steam io");
                }
                else
                {
                    Debug.LogError("Failed to write savegame via steam io");
                    int iTotalBytes = 0;
                    int iAvailableBytes = 0;
                    SteamRemoteStorage.GetQuota(out iTotalBytes,
                                                out iAvailableBytes);
                    Debug.LogError("Overall Quota: " + iTotalBytes +
                                   "; Available: " + iAvailableBytes);
                }
            }
        }


        /// <summary>
        /// Checks for the savegame file in the cloud;
        /// if it exists, return the savegame
        /// </summary>
        /// <returns>Returns found savegame or <c>null</c></returns>
        public static SaveGame ReadSteamSavegame(string savegameName)
        {
            if (SteamManager.Initialized)
            {
                if (SteamRemoteStorage.FileExists(savegameName))
                {
                    // The whole file is read into a buffer of its reported size.
                    int fileSize = SteamRemoteStorage.GetFileSize(savegameName);
                    byte[] sessionByteArray = new byte[fileSize];
                    SteamRemoteStorage.FileRead(savegameName,
                                                sessionByteArray, fileSize);
                    try
                    {
                        // A file holding another type casts to null, so OnAfterDeserialize throws
                        // and is caught. That case, any deserialization error and a type refused
                        // by the binder all give null.
                        SaveGame savegame =
                            ByteArrayToObject(sessionByteArray) as SaveGame;
                        savegame.OnAfterDeserialize();
                        Debug.Log("Savegame read from steam cloud");
                        return savegame;
                    }
                    catch (Exception exception)
                    {
                        Debug.LogError(exception);
                        return null;
                    }
                }
            }
            return null;
        }


        public static long GetSavegameTimestamp(string savegameName)
        {
            // Returns 0 when Steam is not running or none of the four profile slots exists.
            if (CloudSavegameExists())
            {
                return SteamRemoteStorage.GetFileTimestamp(savegameName);
            }
            else
                return 0;
        }


        public static bool SteamCloudIsEnabled()
        {
            // Cloud saving needs Steam running and cloud enabled for both the account and this
            // app.
            bool enabled = (SteamManager.Initialized &&
                            SteamRemoteStorage.IsCloudEnabledForAccount() &&
                            SteamRemoteStorage.IsCloudEnabledForApp());
            return enabled;
        }


        /// <summary>
        /// Check if the currently played game has a savegame saved to the cloud.
        /// </summary>
        /// <returns><c>true</c>, if savegame exists in cloud,
        /// <c>false</c> otherwise.</returns>
        public static bool CloudSavegameExists()
        {
            if (!SteamManager.Initialized)
                return false;

            // Four profile slots. Slot 2 is SAVEGAME_DEFAULT_NAME + "2" + the product
            // abbreviation.
            for (int i = 0; i < 4; i++)
            {
                string savegameName = SaveGameManager.SAVEGAME_DEFAULT_NAME +
                    (i + 1) + ProductManager.CurrentProduct.SAVEGAME_ABBREVIATION;
                if (SteamRemoteStorage.FileExists(savegameName))
                    return true;
            }
            return false;
        }


        /// <summary>
        /// Get all data stored in cloud, filename and savegame size
        /// </summary>
        /// <returns>Dictionary containing name and savegame filesize</returns>
        public static Dictionary<string, int> GetAllFileInfosStoredInCloud()
        {
            int index = 0;
            int size = 0;

            Dictionary<string, int> files = new Dictionary<string, int>();
            // An empty name marks the end of the list; each name is fetched twice per index.
            while (SteamRemoteStorage.GetFileNameAndSize(index, out size) != string.Empty)
            {
                string fileName = SteamRemoteStorage.GetFileNameAndSize(index, out size);
                files.Add(fileName, size);

                index++;
            }

            return files;
        }


        /// <summary>
        /// Get a list of all stored SaveGames in the Cloud 
        /// for all profiles in the current game
        /// </summary>
        /// <returns>List of all SaveGames</returns>
        public static List<SaveGame> GetAllProfileSaveGames()
        {
            List<SaveGame> saveGames = new List<SaveGame>();

            // every SaveGames can have exactly one profile saved
            // but since there can be multiple games on steam,
            // we can't simply iterate through all files and read them all
            for (int i = 0; i < 4; i++)
            {
                string fileName = SaveGameManager.SAVEGAME_DEFAULT_NAME +
                    (i + 1) + ProductManager.CurrentProduct.SAVEGAME_ABBREVIATION;
                // Unreadable or absent slots are skipped, so the list can hold fewer than four
                // entries and positions need not match slot numbers.
                SaveGame saveGame = ReadSteamSavegame(fileName);

                if (saveGame != null)
                {
                    saveGames.Add(saveGame);
                }
            }

            return saveGames;
        }


        public static object ByteArrayToObject(byte [] bytes)
        {
            BinaryFormatter formatter = new BinaryFormatter();
            // make deserialization independent of the assembly version
            formatter.Binder = new VersionDeserializationBinder();
            object obj = null;
            using (MemoryStream memoryStream = new MemoryStream(bytes))
            {
                obj = formatter.Deserialize(memoryStream);
            }

            return obj;

        }


        public static byte [] ObjectToByteArray(object obj) 
        {
            BinaryFormatter formatter = new BinaryFormatter();
            // make deserialization independent of the assembly version
            formatter.Binder = new VersionDeserializationBinder();
            using (MemoryStream memoryStream = new MemoryStream())
            {
                formatter.Serialize(memoryStream, obj);   
                return memoryStream.ToArray();
            }
        }


        /// <summary>
        /// Forget and delete a cloud saved file from a user's disk.
        /// </summary>
        /// <param name="savegameName">Filename to be forgotten and
        /// deleted from the user's disk.</param>
        /// <param name="addAbbreviation">Append the product's savegame abbreviation to the name</param>
        public static void DeleteSavegame(string savegameName, bool addAbbreviation = true)
        {
            if (SteamManager.Initialized)
            {
                if (addAbbreviation)
                {
                    savegameName = savegameName +
                        ProductManager.CurrentProduct.SAVEGAME_ABBREVIATION;
                }

                // Both calls are made regardless of each other; the results are only logged.
                bool forgotten = SteamRemoteStorage.FileForget(savegameName);
                bool deleted = SteamRemoteStorage.FileDelete(savegameName);

                Debug.LogWarningFormat("File \"{0}\" was forgotten: {1}; was deleted: {2}",
                         savegameName, forgotten, deleted);
            }
        }


        /// <summary>
        /// Deletes all cloud files
        /// </summary>
        public static void DeleteAllCloudFiles()
        {
            if (SteamManager.Initialized)
            {
                int index = 0;
                int size = 0;

                List<string> files = new List<string>();
                string fileName;

                // get all file names that are in cloud save
                do
                {
                    fileName = SteamRemoteStorage.GetFileNameAndSize(index, out size);

                    if (!string.IsNullOrEmpty(fileName))
                    {
                        files.Add(fileName);
                    }

                    index++;
                }
                while (!string.IsNullOrEmpty(fileName));

                // delete all files
                for (int i = 0; i < files.Count; i++)
                {
                    // name already contains product string abbreviation
                    DeleteSavegame(files[i], addAbbreviation: false);
                }

            }
        }


        /// <summary>
        /// Deletes the last existing profile on cloud save
        /// </summary>
        public static void DeleteLastExistingProfile()
        {
            if (SteamManager.Initialized)
            {
                // Searches from slot 4 down and deletes only the highest existing slot.
                for (int i = 4; i > 0; i--)
                {
                    // The name lacks the abbreviation because DeleteSavegame appends it.
                    string fileName = SaveGameManager.SAVEGAME_DEFAULT_NAME + i;
                    bool exists = SteamRemoteStorage.FileExists(
                        fileName + ProductManager.CurrentProduct.SAVEGAME_ABBREVIATION);

                    if (exists)
                    {
                        DeleteSavegame(fileName, addAbbreviation: true);
                        return;
                    }
                }
            }
        }
    }


    /// <summary>
    /// special class so serialization can be independent of code version changes;
    /// it binds only the types a savegame holds and refuses any other type a file names
    /// </summary>
    public sealed class VersionDeserializationBinder : SerializationBinder
    {
        /// <summary>
        /// Allow-list of the types a savegame stream may contain, including the two generic lists.
        /// </summary>
        private static readonly Type[] SavegameTypes = { typeof(SaveGame), typeof(BookmarkInfo), typeof(ChunkInfo),
                                                         typeof(StateInfo), typeof(List<string>), typeof(List<long>) };

        public override Type BindToType(string assemblyName, string typeName)
        {
            if (!string.IsNullOrEmpty(assemblyName) && !string.IsNullOrEmpty(typeName))
            {
                Type typeToDeserialize = null;
                // The recorded assembly is replaced by the running one, so types resolve even if
                // the saved assembly version differs.
                assemblyName = System.Reflection.Assembly.GetExecutingAssembly().FullName;

                // The following line of code returns the type; the savegame's lists come from the runtime.
                typeToDeserialize = Type.GetType(String.Format("{0}, {1}", typeName, assemblyName)) ?? Type.GetType(typeName);
                // An unresolved type is null and not in the list. It, any other type and empty
                // names all throw, which fails the whole read.
                if (Array.IndexOf(SavegameTypes, typeToDeserialize) >= 0)
                    return typeToDeserialize;
            }

            throw new SerializationException("Not a savegame type: " + typeName);
        }
    }
}
