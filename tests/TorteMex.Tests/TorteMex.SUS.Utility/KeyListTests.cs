/*
 * Exercises KeyListFactory and the editable key list on the sample .skf file: loading, reading and
 * editing keys, adding a key, and saving and reloading under a pass phrase. The
 * ContentsDifferFromDisk flag is checked after loading, after editing and after saving. Saved
 * copies go to uniquely named temporary files, which each test deletes.
 */
using System.IO;
using TorteMex.SUS.Utility;
using TorteMex.SUS.Utility.Encryption;
using TorteMex.Tests.SUS.Display;
using Xunit;

namespace TorteMex.Tests.SUS.Utility
{
    public class KeyListTests
    {
        private static readonly string SampleKeys = Path.Combine(ApplicationHelper.SamplePlansPath, "keys.skf");

        [Fact]
        public void SampleKeyFileOpensAsAnEditableListAndSavesUnderANewPassPhrase()
        {
            EditableKeyList keys = (EditableKeyList)KeyListFactory.CreateKeyList(SampleKeys, string.Empty);

            // The sample opens with an empty pass phrase and holds three keys in this order.
            Assert.Equal(new[] { "TK001", "TK002", "TK003" }, keys.GetKeyNames());
            Assert.Equal("aes-256", keys.GetKey("TK002").AlgoType);
            Assert.Equal(64, keys.GetKey("TK001").Value.Length);
            Assert.False(keys.ContentsDifferFromDisk);

            keys.GetKeyForEdit("TK001").Value = new string('A', 64);
            Assert.True(keys.ContentsDifferFromDisk);
            // With TK001 to TK003 already taken, the added key is numbered TK004.
            Assert.Equal("TK004", keys.AddDefaultKey().Name);
            keys.PassPhrase = "long pass phrase";
            string saved = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".skf");
            keys.SaveKeysToDisk(saved);

            // Once the list is saved under a pass phrase, the empty pass phrase is refused with
            // InvalidPassPhraseException instead of giving an empty list.
            Assert.Throws<InvalidPassPhraseException>(() => KeyListFactory.CreateKeyList(saved, string.Empty));
            EditableKeyList reloaded = (EditableKeyList)KeyListFactory.CreateKeyList(saved, "long pass phrase");
            // The file is deleted straight after loading; the checks that follow use only the list
            // in memory.
            File.Delete(saved);
            Assert.False(reloaded.ContentsDifferFromDisk);
            Assert.Equal(4, reloaded.GetKeyNames().Count);
            Assert.Equal(new string('A', 64), reloaded.GetKey("TK001").Value);
            // All four keys, including the added one, go into the radio list.
            Assert.Equal(4, reloaded.ToRadioList().Count);
        }

        [Fact]
        public void SavingClearsTheKeysEditedFlags()
        {
            EditableKeyList keys = (EditableKeyList)KeyListFactory.CreateKeyList(SampleKeys, string.Empty);
            keys.GetKeyForEdit("TK001").Value = new string('A', 64);
            string saved = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".skf");
            keys.SaveKeysToDisk(saved);
            File.Delete(saved);
            Assert.False(keys.ContentsDifferFromDisk);
        }

        [Fact]
        public void AKeyFileThatDoesNotLoadLeavesTheListWithoutItsPath()
        {
            string broken = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".skf");
            // Text that is not a whole key file makes loading fail.
            File.WriteAllText(broken, "<keys>");
            // the message box that tells of it is answered
            using (ScreenTests.AnswerDialogs())
            {
                try
                {
                    KeyList keys = KeyListFactory.CreateKeyList(broken, string.Empty);
                    Assert.Empty(keys.GetKeyNames());
                    // After a failed load the list holds no keys and its FilePath is empty, so it
                    // is not tied to the broken file.
                    Assert.Equal(string.Empty, keys.FilePath);
                }
                finally
                {
                    File.Delete(broken);
                }
            }
        }

        [Fact]
        public void TheFileExtensionChoosesTheList()
        {
            // The .kdf extension is handled by a different list, which throws KDFFileException for
            // this file; an unknown extension gives an empty list.
            Assert.Throws<KDFFileException>(() => KeyListFactory.CreateKeyList("plan.kdf", string.Empty));
            Assert.Empty(KeyListFactory.CreateKeyList("plan.txt", string.Empty).GetKeyNames());
        }

        [Fact]
        public void ANewKeyGetsAFreshValueAndIsEditedThroughTheKeyReturned()
        {
            EditableKeyList keys = (EditableKeyList)KeyListFactory.CreateKeyList(SampleKeys, string.Empty);

            EditableKey key = keys.AddDefaultKey();
            // The added key's value is not that fixed 64-digit counting string.
            Assert.NotEqual("1234567890123456789012345678901234567890123456789012345678901234", keys.GetKey(key.Name).Value);
            // Setting Value on the EditableKey returned by AddDefaultKey changes the key that the
            // list gives back.
            key.Value = new string('B', 64);
            Assert.Equal(new string('B', 64), keys.GetKey(key.Name).Value);
        }
    }
}
