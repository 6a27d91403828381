using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace RennoRix
{
    /// <summary>
    /// The on-disk layout behind ModelsController: in the save folder a folder per microphone, named by
    /// a hash of its name and holding the LPE package, and in that a folder per key phrase, named by a
    /// hash too and holding the KPD and SV models. Each name is kept as given in a one-line record file
    /// beside its hashed folder, so a key phrase folder holds its two model files only.
    /// </summary>
    static class UserFilesController
    {
        public static string GetLpePackageName()
        {
            return "lpe_package.bin";
        }

        public static string GetKpdModelFileName()
        {
            return "kpd_model.bin";
        }

        public static string GetSvModelFileName()
        {
            return "sv_model.bin";
        }

        /// <summary>
        /// Returns the name of the microphone's folder in _saveDir, or "" when that folder doesn't exist.
        /// </summary>
        public static string GetMicNameHash(string _saveDir, string _micName)
        {
            return GetExistingHashDir(_saveDir, _micName);
        }

        /// <summary>
        /// Returns the name of the key phrase's folder in _micDescDirPath, or "" when that folder doesn't exist.
        /// </summary>
        public static string GetUserNameHash(string _micDescDirPath, string _keyPhraseName)
        {
            return GetExistingHashDir(_micDescDirPath, _keyPhraseName);
        }

        public static bool LpePackageExists(string _micDescDirPath)
        {
            return File.Exists(_micDescDirPath + "\\" + GetLpePackageName());
        }

        /// <summary>
        /// Creates the microphone's folder when missing; registering again keeps what is there.
        /// </summary>
        public static void RegisterMicrophone(string _saveDir, string _micName)
        {
            using (new ScopedLock(m_filesLock))
            {
                RegisterName(_saveDir, _micName);
            }
        }

        public static void RegisterKeyPhrase(string _saveDir, string _micName, string _keyPhraseName)
        {
            using (new ScopedLock(m_filesLock))
            {
                RegisterName(_saveDir + "\\" + HashName(_micName), _keyPhraseName);
            }
        }

        public static void DeleteUser(string _saveDir, string _micName, string _keyPhraseName)
        {
            using (new ScopedLock(m_filesLock))
            {
                DeleteName(_saveDir + "\\" + HashName(_micName), _keyPhraseName);
            }
        }

        public static void DeleteMic(string _saveDir, string _micName)
        {
            using (new ScopedLock(m_filesLock))
            {
                DeleteName(_saveDir, _micName);
            }
        }

        /// <summary>
        /// Returns the microphone names as they were registered.
        /// </summary>
        public static string[] GetMicsList(string _saveDir)
        {
            return ReadNames(_saveDir);
        }

        /// <summary>
        /// Returns the microphone's key phrase names as they were registered.
        /// </summary>
        public static string[] GetUsersList(string _saveDir, string _micName)
        {
            return ReadNames(_saveDir + "\\" + HashName(_micName));
        }

        /// <summary>
        /// Returns the hashed folder names, not paths, of the microphone's key phrases.
        /// </summary>
        public static string[] GetUsersHashesList(string _saveDir, string _micName)
        {
            string[] l_dirs = Directory.GetDirectories(_saveDir + "\\" + HashName(_micName));
            for (int l_ctr = 0; l_ctr < l_dirs.Length; l_ctr++)
            {
                l_dirs[l_ctr] = Path.GetFileName(l_dirs[l_ctr]);
            }

            return l_dirs;
        }

        public static uint GetFileSizeSaturated(string _filePath)
        {
            long l_size = new FileInfo(_filePath).Length;
            return l_size >= uint.MaxValue ? uint.MaxValue : (uint)l_size;
        }

        private static string HashName(string _name)
        {
            using (SHA1 l_sha = SHA1.Create())
            {
                byte[] l_hash = l_sha.ComputeHash(Encoding.UTF8.GetBytes(_name));
                return BitConverter.ToString(l_hash).Replace("-", "").ToLowerInvariant();
            }
        }

        private static string GetExistingHashDir(string _parentDir, string _name)
        {
            if (String.IsNullOrEmpty(_name))
            {
                return "";
            }

            string l_hash = HashName(_name);
            return Directory.Exists(_parentDir + "\\" + l_hash) ? l_hash : "";
        }

        private static void RegisterName(string _parentDir, string _name)
        {
            string l_dirPath = _parentDir + "\\" + HashName(_name);
            Directory.CreateDirectory(l_dirPath);
            File.WriteAllText(l_dirPath + m_nameRecordExtension, _name);
        }

        private static void DeleteName(string _parentDir, string _name)
        {
            string l_dirPath = _parentDir + "\\" + HashName(_name);
            if (Directory.Exists(l_dirPath))
            {
                Directory.Delete(l_dirPath, true);
            }

            File.Delete(l_dirPath + m_nameRecordExtension);
        }

        private static string[] ReadNames(string _parentDir)
        {
            List<string> l_names = new List<string>();
            foreach (string l_dirPath in Directory.GetDirectories(_parentDir))
            {
                if (File.Exists(l_dirPath + m_nameRecordExtension))
                {
                    l_names.Add(File.ReadAllText(l_dirPath + m_nameRecordExtension));
                }
            }

            return l_names.ToArray();
        }

        private static readonly string m_nameRecordExtension = ".name";
        private static readonly Object m_filesLock = new Object();
    }
}
