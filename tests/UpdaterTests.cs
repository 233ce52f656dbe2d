/*
 * Stages update files in an Update folder under the startup path, then runs FormUpdate with
 * arguments naming a program, two versions and a pipe-separated file list. One entry in that list
 * is never staged. A Windows Forms timer answers every modal box. The test then checks that the
 * staged files reach the startup folder, which boxes appeared, and that the staging folder
 * survives the failed copy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using JPTools;
using SolviZo;
using Xunit;

namespace JalsaVan.Tests
{
    /// <summary>
    /// SolviZo's update, run in this process under Xvfb. Each message box is answered No, since Yes on
    /// the closing box ends the process.
    /// </summary>
    public class UpdaterTests
    {
        [Fact]
        public void UpdateCopiesFilesAndKeepsStagingFolderWhenACopyFails()
        {
            string mainPath = Utils.StartupPath();
            string updatePath = Path.Combine(mainPath, "Update");
            // A file in a subfolder checks that nested paths from the list land in matching
            // folders.
            Directory.CreateDirectory(Path.Combine(updatePath, "update_lib"));
            File.WriteAllText(Path.Combine(updatePath, "update_a.txt"), "a");
            File.WriteAllText(Path.Combine(updatePath, "update_lib", "b.dll"), "b");

            List<string> captions = new List<string>();
            // This Windows Forms timer ticks through the message loop that an open modal box keeps
            // pumping, so it can answer boxes while the update is waiting on one.
            Timer answer = new Timer() { Interval = 200 };
            answer.Tick += (s, e) =>
            {
                // OpenForms is copied first because closing a box during the loop can change the
                // live collection.
                foreach (Form box in new ArrayList(Application.OpenForms))
                {
                    if (box.Modal)
                    {
                        captions.Add(box.Text);
                        // Setting DialogResult on a modal form closes it with No; the caption is
                        // kept to tell which box it was.
                        box.DialogResult = DialogResult.No;
                    }
                }
            };
            try
            {
                // update_missing.dll is listed but never staged, so its copy fails.
                using (FormUpdate form = new FormUpdate(new[] { "JalsaVanMain", "4.3.2", "4.3.3", "update_a.txt|update_lib/b.dll|update_missing.dll" }))
                {
                    form.Show();
                    answer.Start();
                    // The update button is a private field reached by reflection; PerformClick
                    // raises its Click on this thread.
                    Button update = (Button)typeof(FormUpdate).GetField("button_UpdateCheck", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                    update.PerformClick();
                }

                Assert.Equal("a", File.ReadAllText(Path.Combine(mainPath, "update_a.txt")));
                Assert.Equal("b", File.ReadAllText(Path.Combine(mainPath, "update_lib", "b.dll")));
                // One box, the failure with no caption rather than "finished", and the staged files
                // are kept for another try.
                Assert.Equal(new[] { "" }, captions);
                Assert.True(File.Exists(Path.Combine(updatePath, "update_a.txt")));
            }
            finally
            {
                // Removing the staging folder and the copies in the startup folder keeps them from
                // affecting later runs.
                answer.Dispose();
                Directory.Delete(updatePath, true);
                Directory.Delete(Path.Combine(mainPath, "update_lib"), true);
                File.Delete(Path.Combine(mainPath, "update_a.txt"));
            }
        }
    }
}
