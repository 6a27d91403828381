/*
 * xUnit tests that drive ModelsController through its public calls and check both its answers and
 * what ends up in the save folder. xUnit builds a new instance for each test, so each test gets
 * its own empty temporary folder and a fresh controller, and Dispose removes them afterwards. The
 * WriteModels helper registers a key phrase and writes both model files at the paths the
 * controller reports.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace RennoRix.Tests
{
    public class ModelsControllerTests : IDisposable
    {
        public ModelsControllerTests()
        {
            // The GUID in "N" form is 32 hex digits with no dashes, so concurrent runs get
            // distinct folders.
            m_saveDir = Path.Combine(Path.GetTempPath(), "rennorix-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(m_saveDir);
            m_mc = new ModelsController(m_saveDir);
        }

        public void Dispose()
        {
            // The controller is disposed first, then the folder is deleted recursively with
            // everything the test wrote.
            m_mc.Dispose();
            Directory.Delete(m_saveDir, true);
        }

        [Fact]
        public void OpensExistingSaveFolderAndRefusesMissingOne()
        {
            Assert.Empty(m_mc.GetMicsList());
            // A save folder that doesn't exist is expected to be refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => new ModelsController(m_saveDir + "\\missing"));
        }

        [Fact]
        public void SelectsMicrophonesAndListsTheirNames()
        {
            m_mc.SelectMicrophone("USB Mic");
            m_mc.SelectMicrophone("Headset");

            Assert.Equal("Headset", m_mc.GetSelectedMicrophone());
            // The list order isn't relied on, so the names are sorted before comparing.
            Assert.Equal(new[] { "Headset", "USB Mic" }, m_mc.GetMicsList().OrderBy(_name => _name));
            // No folder in the save folder may be named after the raw microphone name.
            Assert.DoesNotContain(Directory.GetDirectories(m_saveDir), _dir => _dir.EndsWith("USB Mic"));
        }

        [Fact]
        public void RegistersKeyPhrasesForSelectedMicrophone()
        {
            m_mc.SelectMicrophone("USB Mic");
            m_mc.RegisterKeyPhrase("Hello Computer");
            m_mc.RegisterKeyPhrase("Open Door");
            // Selecting the same microphone again must keep its key phrases.
            m_mc.SelectMicrophone("USB Mic");

            Assert.True(m_mc.IsKeyPhraseRegistered("Hello Computer"));
            Assert.False(m_mc.IsKeyPhraseRegistered("Close Door"));
            Assert.Equal(new[] { "Hello Computer", "Open Door" }, m_mc.GetKeyPhrasesList().OrderBy(_name => _name));
            Assert.Throws<ArgumentException>(() => m_mc.RegisterKeyPhrase(""));

            m_mc.SelectMicrophone("Headset");
            // Key phrases belong to one microphone, so a newly selected one starts with none.
            Assert.Empty(m_mc.GetKeyPhrasesList());
        }

        [Fact]
        public void RefusesKeyPhraseWithoutSelectedMicrophone()
        {
            Assert.Throws<ArgumentException>(() => m_mc.RegisterKeyPhrase("Hello Computer"));
            // A refused registration must leave nothing behind in the save folder.
            Assert.Empty(Directory.GetFileSystemEntries(m_saveDir));
        }

        [Fact]
        public void GivesModelPathsInsideKeyPhraseFolder()
        {
            m_mc.SelectMicrophone("USB Mic");
            m_mc.RegisterKeyPhrase("Hello Computer");
            string l_dir = null, l_kpd = null, l_sv = null;

            m_mc.GetUserModelsPaths("Hello Computer", ref l_dir, ref l_kpd, ref l_sv);

            Assert.True(Directory.Exists(l_dir));
            // The key phrase folder and the LPE package must share one parent folder.
            Assert.Equal(Path.GetDirectoryName(m_mc.GetLpePackagePath()), Path.GetDirectoryName(l_dir));
            Assert.Equal(l_dir + "\\" + "kpd_model.bin", l_kpd);
            Assert.Equal(l_dir + "\\" + "sv_model.bin", l_sv);

            m_mc.GetUserModelsPaths("Open Door", ref l_dir, ref l_kpd, ref l_sv);
            // An unregistered key phrase yields three empty strings, not nulls.
            Assert.Equal(new[] { "", "", "" }, new[] { l_dir, l_kpd, l_sv });
        }

        [Fact]
        public void FindsKeyPhrasesFiles()
        {
            m_mc.SelectMicrophone("USB Mic");
            string l_dir = WriteModels("Hello Computer");
            string[] l_names = null;
            string[,] l_files = null;

            Assert.Equal(1, m_mc.GetKeyPhrasesFiles(ref l_names, ref l_files));
            // Names are folder names, not full paths.
            Assert.Equal(Path.GetFileName(l_dir), l_names[0]);
            Assert.Equal(new[] { "kpd_model.bin", "sv_model.bin" },
                new[] { l_files[0, 0], l_files[0, 1] }.Select(Path.GetFileName).OrderBy(_name => _name));
            // The names array is longer than the count, and its unused slot stays null.
            Assert.Null(l_names[1]);
        }

        [Fact]
        public void RefusesTooManyKeyPhrasesOrFiles()
        {
            m_mc.SelectMicrophone("USB Mic");
            string[] l_names = null;
            string[,] l_files = null;
            // A third file in a key phrase folder must fail; Assert.Throws checks the exact
            // Exception type, so a derived exception would not pass.
            File.WriteAllText(WriteModels("Hello Computer") + "\\" + "extra.bin", "x");
            Assert.Throws<Exception>(() => m_mc.GetKeyPhrasesFiles(ref l_names, ref l_files));

            m_mc.SelectMicrophone("Headset");
            // Six key phrases without any files are expected to be too many as well.
            for (int l_ctr = 0; l_ctr < 6; l_ctr++)
            {
                m_mc.RegisterKeyPhrase("Phrase " + l_ctr);
            }

            Assert.Throws<Exception>(() => m_mc.GetKeyPhrasesFiles(ref l_names, ref l_files));
        }

        [Fact]
        public void FindsAndMeasuresLpePackage()
        {
            m_mc.SelectMicrophone("USB Mic");
            string l_path = m_mc.GetLpePackagePath();

            Assert.EndsWith("\\" + "lpe_package.bin", l_path);
            // Existence is looked up by microphone name, and it is false until the file is
            // written.
            Assert.False(m_mc.LpePackageExists("USB Mic"));
            // Seven zero bytes are written, so the reported size must be 7.
            File.WriteAllBytes(l_path, new byte[7]);
            Assert.True(m_mc.LpePackageExists("USB Mic"));
            Assert.Equal(7u, m_mc.GetLpePackageFileSize());
            Assert.False(m_mc.LpePackageExists("Headset"));
        }

        [Fact]
        public void DeletesKeyPhraseModelsAndMicrophone()
        {
            m_mc.SelectMicrophone("USB Mic");
            string l_dir = WriteModels("Hello Computer");
            m_mc.RegisterKeyPhrase("Open Door");
            File.WriteAllBytes(m_mc.GetLpePackagePath(), new byte[1]);

            m_mc.DeleteKeyPhraseModels("Hello Computer");
            // Deleting one key phrase removes its folder and leaves the other key phrase listed.
            Assert.False(Directory.Exists(l_dir));
            Assert.Equal(new[] { "Open Door" }, m_mc.GetKeyPhrasesList());

            m_mc.DeleteModelsForMicrophone("USB Mic");
            Assert.Empty(m_mc.GetMicsList());
            // Deleting the microphone must leave the save folder completely empty, with no
            // leftover name files.
            Assert.Empty(Directory.GetFileSystemEntries(m_saveDir));
            // Deleting a microphone that was never registered must not throw, since any exception
            // here fails the test.
            m_mc.DeleteModelsForMicrophone("Headset");
        }

        [Fact]
        public void ValidatesUserPath()
        {
            m_mc.SelectMicrophone("USB Mic");
            m_mc.RegisterKeyPhrase("Hello Computer");

            // The validation passes silently for a registered pair and throws ArgumentException
            // when either the key phrase or the microphone is unknown.
            ModelsController.ValidateUserPath(m_mc, m_saveDir, "USB Mic", "Hello Computer");
            Assert.Throws<ArgumentException>(() => ModelsController.ValidateUserPath(m_mc, m_saveDir, "USB Mic", "Open Door"));
            Assert.Throws<ArgumentException>(() => ModelsController.ValidateUserPath(m_mc, m_saveDir, "Headset", "Hello Computer"));
        }

        /// <summary>
        /// Registers the key phrase, writes short placeholder text into both model paths reported
        /// for it, and returns its folder.
        /// </summary>
        private string WriteModels(string _keyPhraseName)
        {
            string l_dir = null, l_kpd = null, l_sv = null;
            m_mc.RegisterKeyPhrase(_keyPhraseName);
            m_mc.GetUserModelsPaths(_keyPhraseName, ref l_dir, ref l_kpd, ref l_sv);
            File.WriteAllText(l_kpd, "kpd");
            File.WriteAllText(l_sv, "sv");
            return l_dir;
        }

        private readonly string m_saveDir;
        private readonly ModelsController m_mc;
    }
}
