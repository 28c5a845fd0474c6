// Stand-in for the Steam client library (Steamworks.NET): Steam Cloud files. The user's cloud is
// the folder HostSettings.SteamFolder + "/remote", one file per cloud file, within a quota of 100 MB.
// A forgotten file stays on disk and in the list but leaves the cloud (and the quota) until written
// again.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Steamworks
{
    public static class SteamRemoteStorage
    {
        private const int QuotaBytes = 100 * 1024 * 1024;
        private static readonly HashSet<string> _forgotten = new HashSet<string>();

        private static string Folder { get { return Path.Combine(HostSettings.SteamFolder, "remote"); } }

        private static string PathOf(string pchFile) { return Path.Combine(Folder, pchFile); }

        private static string[] Files()
        {
            if (!Directory.Exists(Folder)) return new string[0];
            string[] files = Directory.GetFiles(Folder).Select(Path.GetFileName).ToArray();
            Array.Sort(files, StringComparer.Ordinal);
            return files;
        }

        private static int UsedBytes()
        {
            return Files().Where(f => !_forgotten.Contains(PathOf(f))).Sum(f => (int)new FileInfo(PathOf(f)).Length);
        }

        public static bool FileWrite(string pchFile, byte[] pvData, int cubData)
        {
            if (string.IsNullOrEmpty(pchFile) || cubData < 0 || cubData > pvData.Length) return false;
            int replaced = FileExists(pchFile) && !_forgotten.Contains(PathOf(pchFile)) ? GetFileSize(pchFile) : 0;
            if (UsedBytes() - replaced + cubData > QuotaBytes) return false;
            Directory.CreateDirectory(Folder);
            using (FileStream stream = File.Create(PathOf(pchFile))) stream.Write(pvData, 0, cubData);
            _forgotten.Remove(PathOf(pchFile));
            return true;
        }

        /// <summary>Reads up to cubDataToRead bytes into pvData; returns the count read, 0 for a missing file.</summary>
        public static int FileRead(string pchFile, byte[] pvData, int cubDataToRead)
        {
            if (!FileExists(pchFile)) return 0;
            byte[] data = File.ReadAllBytes(PathOf(pchFile));
            int count = Math.Min(Math.Min(cubDataToRead, data.Length), pvData.Length);
            Array.Copy(data, pvData, count);
            return count;
        }

        public static bool FileExists(string pchFile)
        {
            return !string.IsNullOrEmpty(pchFile) && File.Exists(PathOf(pchFile));
        }

        public static int GetFileSize(string pchFile)
        {
            return FileExists(pchFile) ? (int)new FileInfo(PathOf(pchFile)).Length : 0;
        }

        /// <summary>The last write of the file in unix seconds; 0 for a missing file.</summary>
        public static long GetFileTimestamp(string pchFile)
        {
            return FileExists(pchFile) ? new DateTimeOffset(File.GetLastWriteTimeUtc(PathOf(pchFile))).ToUnixTimeSeconds() : 0;
        }

        /// <summary>Takes the file out of the cloud, keeping it on disk; false if missing or already forgotten.</summary>
        public static bool FileForget(string pchFile)
        {
            return FileExists(pchFile) && _forgotten.Add(PathOf(pchFile));
        }

        public static bool FileDelete(string pchFile)
        {
            if (!FileExists(pchFile)) return false;
            File.Delete(PathOf(pchFile));
            _forgotten.Remove(PathOf(pchFile));
            return true;
        }

        /// <summary>The name and size of the file at iFile in name order; "" and 0 past the last.</summary>
        public static string GetFileNameAndSize(int iFile, out int pnFileSizeInBytes)
        {
            string[] files = Files();
            if (iFile < 0 || iFile >= files.Length)
            {
                pnFileSizeInBytes = 0;
                return string.Empty;
            }
            pnFileSizeInBytes = GetFileSize(files[iFile]);
            return files[iFile];
        }

        public static bool GetQuota(out int pnTotalBytes, out int puAvailableBytes)
        {
            pnTotalBytes = QuotaBytes;
            puAvailableBytes = Math.Max(0, QuotaBytes - UsedBytes());
            return true;
        }

        /// <summary>The stand-in's user has Steam Cloud switched on for the account.</summary>
        public static bool IsCloudEnabledForAccount()
        {
            return true;
        }

        /// <summary>The stand-in's user has Steam Cloud switched on for this game.</summary>
        public static bool IsCloudEnabledForApp()
        {
            return true;
        }
    }
}
