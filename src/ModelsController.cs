/*
 * Locates and checks the on-disk model files for microphones and their key phrases under one save
 * directory, and hands hashing, registration, listing and deletion to UserFilesController. An
 * instance holds the save directory, fixed by the constructor, and the selected microphone name,
 * set by SelectMicrophone. Paths are built as save directory, then the microphone's hash
 * directory, then a key phrase's hash directory, joined with backslashes. Methods that go through
 * GetLpePackagePath throw ArgumentException until a microphone has been selected.
 */
using System;
using System.IO;

namespace RennoRix
{ 
    public class ModelsController : IDisposable
    {   
        public static void ValidateMic(string _micName)
        {
            if (String.IsNullOrEmpty(_micName))
            {
                throw new ArgumentException("Invalid microphone name!");
            }
        }

        public static void ValidateKeyPhraseName(string _keyPhraseName)
        {
            if (String.IsNullOrEmpty(_keyPhraseName))
            {
                throw new ArgumentException("Invalid key phrase name!");
            }
        }

        /// <summary>
        /// When the hash lookup gives an empty string, the built path is just the save directory
        /// plus a separator, which exists. So only the empty check catches an unregistered
        /// microphone.
        /// </summary>
        public static void ValidateMicPath(string _saveDir, string _micName)
        {
            string l_micDir = UserFilesController.GetMicNameHash(_saveDir, _micName);
            string l_micDescDirPath = _saveDir + "\\" + l_micDir;
            if (String.IsNullOrEmpty(l_micDir) || !Directory.Exists(l_micDescDirPath))
            {
                throw new ArgumentException("Path to microphone package doesn't exist!");
            }
        }

        /// <summary>
        /// The key phrase check runs against the selected microphone of _mc, not against _micName.
        /// The two only line up when _mc has selected that same microphone.
        /// </summary>
        public static void ValidateUserPath(ModelsController _mc, string _saveDir, string _micName, string _keyPhraseName)
        {
            ValidateMicPath(_saveDir, _micName);
            if (!_mc.IsKeyPhraseRegistered(_keyPhraseName))
            {
                throw new ArgumentException("Path to key phrase models folder doesn't exist!");
            }
        }

        /// <summary>
        /// A null, empty or missing directory is rejected here, so every instance starts with a
        /// save path that existed at construction.
        /// </summary>
        public ModelsController(string _saveDir)
        {
            if (String.IsNullOrEmpty(_saveDir) || !Directory.Exists(_saveDir))
            {
                throw new ArgumentException("Invalid save path!");
            }

            m_saveDir = _saveDir;
        }

        /// <summary>
        /// An empty name still throws. A microphone with no hash directory gives false instead of
        /// an exception.
        /// </summary>
        public bool LpePackageExists(string _micName)
        {
            ValidateMic(_micName);
            string l_micDir = UserFilesController.GetMicNameHash(m_saveDir, _micName);
            if (String.IsNullOrEmpty(l_micDir))
            {
                return false;
            }

            string l_micDescDirPath = m_saveDir + "\\" + l_micDir;
            return UserFilesController.LpePackageExists(l_micDescDirPath);
        }

        /// <summary>
        /// The save directory is checked again because it may have been removed after construction.
        /// Registration runs before the name is stored, so if it throws, the earlier selection
        /// stays.
        /// </summary>
        public void SelectMicrophone(string _micName)
        {
            if (String.IsNullOrEmpty(m_saveDir) || !Directory.Exists(m_saveDir))
            {
                throw new ArgumentException("Invalid save path!");
            }

            ValidateMic(_micName);
            UserFilesController.RegisterMicrophone(m_saveDir, _micName);
            m_selectedMicName = String.Copy(_micName);
        }

        public string GetSelectedMicrophone()
        {
            return m_selectedMicName;
        }

        public void RegisterKeyPhrase(string _keyPhraseName)
        {
            ValidateMicPath(m_saveDir, m_selectedMicName);
            ValidateKeyPhraseName(_keyPhraseName);
            UserFilesController.RegisterKeyPhrase(m_saveDir, m_selectedMicName, _keyPhraseName);
        }

        public void DeleteKeyPhraseModels(string _keyPhraseName)
        {
            ValidateMicPath(m_saveDir, m_selectedMicName);
            ValidateKeyPhraseName(_keyPhraseName);
            UserFilesController.DeleteUser(m_saveDir, m_selectedMicName, _keyPhraseName);
        }

        public void DeleteModelsForMicrophone(string _micName)
        {
            ValidateMic(_micName);
            UserFilesController.DeleteMic(m_saveDir, _micName);
        }

        /// <summary>
        /// Returns an empty string, not an exception, when the selected microphone has no hash
        /// directory. The other path methods take the directory part of this result.
        /// </summary>
        public string GetLpePackagePath()
        {
            ValidateMic(m_selectedMicName);
            string l_micDir = UserFilesController.GetMicNameHash(m_saveDir, m_selectedMicName);
            if (String.IsNullOrEmpty(l_micDir))
            {
                return "";
            }

            return m_saveDir + "\\" + l_micDir + "\\" + UserFilesController.GetLpePackageName();
        }

        /// <summary>
        /// The package path is resolved first, so a missing microphone selection throws before the
        /// key phrase name is checked. With save directory C:\m, microphone hash A and phrase hash
        /// B, the models directory is C:\m\A\B and the two model paths are files inside it. If the
        /// phrase hash is not found, all three outputs are empty strings.
        /// </summary>
        public void GetUserModelsPaths(string _keyPhraseName, ref string _keyPhraseModelsDir, ref string _kpdModelPath, ref string _svModelPath)
        {
            string l_micDescDirPath = Path.GetDirectoryName(GetLpePackagePath());
            ValidateKeyPhraseName(_keyPhraseName);
            string l_modelsDir = UserFilesController.GetUserNameHash(l_micDescDirPath, _keyPhraseName);

            if (String.IsNullOrEmpty(l_modelsDir))
            {
                _kpdModelPath = "";
                _svModelPath = "";
                _keyPhraseModelsDir = "";
            }
            else
            {
                _kpdModelPath = l_micDescDirPath + "\\" + l_modelsDir + "\\" + UserFilesController.GetKpdModelFileName();
                _svModelPath = l_micDescDirPath + "\\" + l_modelsDir + "\\" + UserFilesController.GetSvModelFileName();
                _keyPhraseModelsDir = l_micDescDirPath + "\\" + l_modelsDir;
            }
        }

        /// <summary>
        /// Gives false both when no hash is found for the phrase and when its hash directory is
        /// missing on disk.
        /// </summary>
        public bool IsKeyPhraseRegistered(string _keyPhraseName)
        {
            string l_micDescDirPath = Path.GetDirectoryName(GetLpePackagePath());
            ValidateKeyPhraseName(_keyPhraseName);
            string l_modelsDir = UserFilesController.GetUserNameHash(l_micDescDirPath, _keyPhraseName);
            if (String.IsNullOrEmpty(l_modelsDir))
            {
                return false;
            }

            string l_modelsDirPath = l_micDescDirPath + "\\" + l_modelsDir;
            return Directory.Exists(l_modelsDirPath);
        }

        public string[] GetMicsList()
        {
            return UserFilesController.GetMicsList(m_saveDir);
        }

        public string[] GetKeyPhrasesList()
        {
            ValidateMicPath(m_saveDir, m_selectedMicName);
            return UserFilesController.GetUsersList(m_saveDir, m_selectedMicName);
        }

        /// <summary>
        /// The outputs have a fixed capacity of 5 key phrases with 2 files each, and more than that
        /// throws. The names array receives hash directory names, not phrase names. The method
        /// returns how many rows were filled. For example, with 3 directories where the second
        /// holds one file, it returns 3 and _keyPhrasesFiles[1,1] stays null.
        /// </summary>
        public int GetKeyPhrasesFiles(ref string[] _keyPhrasesNames, ref string[,] _keyPhrasesFiles)
        {
            int l_fileCtr = 0;
            int l_usrCtr = 0;
            int l_usrCount = 0;

            _keyPhrasesNames = new string[5];
            _keyPhrasesFiles = new string[5,2];

            // This throws before the outputs are used, but they have already been replaced with
            // fresh empty arrays.
            ValidateMicPath(m_saveDir, m_selectedMicName);

            string l_micDirPath = Path.GetDirectoryName(GetLpePackagePath());

            string[] l_usersDirs = UserFilesController.GetUsersHashesList(m_saveDir, m_selectedMicName);
            if (l_usersDirs != null)
            {
                if (l_usersDirs.Length > 0)
                {
                    l_usrCount = l_usersDirs.Length;
                    if(l_usrCount > 5)
                    {
                        throw new Exception("Unexpected key phrases count!");
                    }

                    for (l_usrCtr = 0; l_usrCtr < l_usrCount; l_usrCtr++)
                    {
                        string[] l_files = Directory.GetFiles(l_micDirPath + "\\" + l_usersDirs[l_usrCtr]);
                        if (l_files.Length > 2)
                        {
                            throw new Exception("Unexpected key phrases files count!");
                        }

                        for (l_fileCtr = 0; l_fileCtr < l_files.Length; l_fileCtr++)
                        {
                            _keyPhrasesFiles[l_usrCtr,l_fileCtr] = l_files[l_fileCtr];
                        }

                        _keyPhrasesNames[l_usrCtr] = l_usersDirs[l_usrCtr];
                    }
                }
            }

            return l_usrCount;
        }

        /// <summary>
        /// Checks that the microphone's directory exists before asking UserFilesController for the
        /// package file's size.
        /// </summary>
        public uint GetLpePackageFileSize()
        {
            ValidateMicPath(m_saveDir, m_selectedMicName);
            return UserFilesController.GetFileSizeSaturated(GetLpePackagePath());
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Being private, this stops callers from creating an instance that has no validated save
        /// directory.
        /// </summary>
        private ModelsController()
        {
            m_saveDir = null;
            m_selectedMicName = null;
        }

        /// <summary>
        /// Set only by the public constructor and used as the root of every path built here.
        /// </summary>
        private string m_saveDir;
        /// <summary>
        /// Null until SelectMicrophone succeeds.
        /// </summary>
        private string m_selectedMicName;
    }
}
