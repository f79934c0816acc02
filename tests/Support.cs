using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using FileRecoveryWizard.myForms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FileRecoveryWizard.Tests
{
    /// <summary>Disk images made with Debian's dosfstools, mtools and ntfs-3g tools.</summary>
    static class Images
    {
        static readonly string Root = Path.Combine(Path.GetTempPath(), "frwtest");

        /// <summary>The images of an earlier run go first.</summary>
        static Images()
        {
            if (Directory.Exists(Root)) Directory.Delete(Root, true);
        }

        public static string NewDir()
        {
            string d = Path.Combine(Root, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(d);
            return d;
        }

        public static string Run(string tool, string args)
        {
            var psi = new ProcessStartInfo(tool, args)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                RedirectStandardInput = true,
            };
            psi.EnvironmentVariables["MTOOLS_SKIP_CHECK"] = "1";
            psi.EnvironmentVariables["PATH"] = "/usr/sbin:/sbin:" + Environment.GetEnvironmentVariable("PATH");
            using (var p = Process.Start(psi))
            {
                p.StandardInput.Close();
                string output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0) throw new Exception(tool + " " + args + ": " + output);
                return output;
            }
        }

        /// <summary>Bytes that differ from file to file, so a wrong offset shows.</summary>
        public static byte[] Data(int size, int seed)
        {
            var b = new byte[size];
            new Random(seed).NextBytes(b);
            return b;
        }

        public static string Local(string dir, string name, byte[] data)
        {
            string p = Path.Combine(dir, name);
            File.WriteAllBytes(p, data);
            return p;
        }

        public static void Fat(string img, int bits, int sizeKb, string label)
        {
            Run("mkfs.fat", string.Format("-F {0} -n {1} -C {2} {3}", bits, label, img, sizeKb));
        }

        public static void Mmd(string img, string dir) { Run("mmd", string.Format("-i {0} ::{1}", img, dir)); }
        public static void Mcopy(string img, string local, string target) { Run("mcopy", string.Format("-i {0} {1} ::{2}", img, local, target)); }
        public static void Mdel(string img, string file) { Run("mdel", string.Format("-i {0} ::{1}", img, file)); }

        public static void Ntfs(string img, int sizeMb, string label)
        {
            using (var f = new FileStream(img, FileMode.Create)) f.SetLength(sizeMb * 1024L * 1024L);
            Run("mkntfs", string.Format("-F -f -Q -L {0} {1}", label, img));
        }

        public static void Ntfscp(string img, string local, string target) { Run("ntfscp", string.Format("-f {0} {1} {2}", img, local, target)); }

        /// <summary>Clears the in-use flag of the MFT record whose $FILE_NAME is name, as a delete
        /// that left the record behind.</summary>
        public static void NtfsMarkDeleted(string img, string name)
        {
            byte[] all = File.ReadAllBytes(img);
            byte[] pattern = System.Text.Encoding.Unicode.GetBytes(name);
            for (int rec = 0; rec + 1024 <= all.Length; rec += 1024)
            {
                if (all[rec] != 'F' || all[rec + 1] != 'I' || all[rec + 2] != 'L' || all[rec + 3] != 'E') continue;
                if (IndexOf(all, pattern, rec, 1024) < 0) continue;
                all[rec + 0x16] &= 0xFE;
                File.WriteAllBytes(img, all);
                return;
            }
            throw new Exception("record not found: " + name);
        }

        static int IndexOf(byte[] a, byte[] p, int start, int len)
        {
            for (int i = start; i + p.Length <= start + len; i++)
            {
                int j = 0;
                while (j < p.Length && a[i + j] == p[j]) j++;
                if (j == p.Length) return i;
            }
            return -1;
        }

        /// <summary>A disk with an MBR: the primaries, then (if any) an extended partition holding
        /// the logical volumes in an EBR chain. Volumes start on 1 MiB boundaries.</summary>
        public static void Disk(string disk, IList<Tuple<string, byte>> primaries, IList<Tuple<string, byte>> logicals)
        {
            const long Mb = 1024 * 1024;
            var mbr = new byte[512];
            mbr[510] = 0x55; mbr[511] = 0xAA;
            using (var f = new FileStream(disk, FileMode.Create))
            {
                long pos = Mb;
                int slot = 0;
                foreach (var v in primaries)
                {
                    long len = new FileInfo(v.Item1).Length;
                    Entry(mbr, slot++, v.Item2, pos / 512, len / 512);
                    Put(f, v.Item1, pos);
                    pos += (len + Mb - 1) / Mb * Mb;
                }
                if (logicals != null && logicals.Count > 0)
                {
                    long extStart = pos;
                    for (int i = 0; i < logicals.Count; i++)
                    {
                        long len = new FileInfo(logicals[i].Item1).Length;
                        var ebr = new byte[512];
                        ebr[510] = 0x55; ebr[511] = 0xAA;
                        Entry(ebr, 0, logicals[i].Item2, Mb / 512, len / 512);
                        long next = pos + Mb + (len + Mb - 1) / Mb * Mb;
                        if (i + 1 < logicals.Count)
                        {
                            long nlen = new FileInfo(logicals[i + 1].Item1).Length;
                            Entry(ebr, 1, 0x05, (next - extStart) / 512, (Mb + nlen) / 512);
                        }
                        f.Position = pos; f.Write(ebr, 0, 512);
                        Put(f, logicals[i].Item1, pos + Mb);
                        pos = next;
                    }
                    Entry(mbr, slot, 0x0F, extStart / 512, (pos - extStart) / 512);
                }
                f.SetLength(pos + Mb);
                f.Position = 0; f.Write(mbr, 0, 512);
            }
        }

        static void Entry(byte[] table, int slot, byte type, long lba, long count)
        {
            int o = 446 + slot * 16;
            table[o + 4] = type;
            BitConverter.GetBytes((uint)lba).CopyTo(table, o + 8);
            BitConverter.GetBytes((uint)count).CopyTo(table, o + 12);
        }

        static void Put(FileStream f, string volume, long pos)
        {
            byte[] b = File.ReadAllBytes(volume);
            f.Position = pos;
            f.Write(b, 0, b.Length);
        }
    }

    /// <summary>Runs the program's own main form in the test's thread and answers its dialogs.</summary>
    static class Ui
    {
        /// <summary>Pumps the message loop until cond holds; fails after the timeout.</summary>
        public static void Until(Func<bool> cond, int seconds = 60)
        {
            var sw = Stopwatch.StartNew();
            while (!cond())
            {
                if (sw.Elapsed.TotalSeconds > seconds) throw new TimeoutException("condition not met");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        public static void Pump(int ms)
        {
            var sw = Stopwatch.StartNew();
            while (sw.ElapsedMilliseconds < ms) { Application.DoEvents(); Thread.Sleep(10); }
        }

        /// <summary>Titles of the message boxes answered so far.</summary>
        public static List<string> Answered = new List<string>();

        /// <summary>While set, each modal dialog that opens is handed to it; by default a message
        /// box is answered with Answer and any other dialog is cancelled.</summary>
        public static Action<Form> OnDialog;
        public static DialogResult Answer = DialogResult.OK;
        static System.Windows.Forms.Timer timer;
        static int timerThread;

        /// <summary>Starts the dialog watch on this thread (a form's timer ticks on the thread
        /// that made it, and xunit may run each test on another).</summary>
        public static void WatchDialogs()
        {
            if (timer != null && timerThread == Thread.CurrentThread.ManagedThreadId) return;
            if (timer != null) timer.Dispose();
            timerThread = Thread.CurrentThread.ManagedThreadId;
            timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (f is frmMain || !f.Visible || !f.Modal || f.Tag as string == "answered") continue;
                    f.Tag = "answered";
                    if (f.GetType().Name.Contains("MessageBox"))
                    {
                        Answered.Add(f.Text);
                        f.DialogResult = Answer;
                    }
                    else if (OnDialog != null) OnDialog(f);
                    else f.DialogResult = DialogResult.Cancel;
                }
            };
            timer.Start();
        }

        /// <summary>Starts the program's main form with the disk images of the folder disks and a
        /// fresh settings folder; returns when the drive list has been read.</summary>
        public static frmMain Start(string disks, bool keepSettings = false)
        {
            Environment.SetEnvironmentVariable("FRW_DISKS", disks);
            if (!keepSettings) Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Images.NewDir());
            Settings.settings = null;
            Settings.SelectedDrive = null;
            Answered.Clear();
            Answer = DialogResult.OK;
            WatchDialogs();
            if (frmMain.myForm != null && !frmMain.myForm.IsDisposed) frmMain.myForm.Close();
            var form = new frmMain();
            form.Show();
            Until(() => frmMain.wizard.drivesStep.treeDrives.Model != null);
            Pump(200);
            return form;
        }

        public static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(o);
        }

        /// <summary>The drive tree's row whose Drive has the given name.</summary>
        public static _explorer.Tree.TreeNodeAdv Row(string name)
        {
            var stack = new Stack<_explorer.Tree.TreeNodeAdv>();
            stack.Push(frmMain.wizard.drivesStep.treeDrives.Root);
            while (stack.Count > 0)
            {
                var n = stack.Pop();
                var node = n.Tag as _explorer.Tree.Node;
                var d = node == null ? null : node.Tag as FileRescueLib.Drive;
                if (d != null && d.Name == name) return n;
                foreach (var c in n.Children) stack.Push(c);
            }
            return null;
        }

        /// <summary>Selects the drive and walks the presets into the lite scan; returns when the
        /// wizard has reached the results page.</summary>
        public static void ScanDrive(string name, string target)
        {
            Row(name).IsSelected = true;
            Pump(50);
            frmMain.myForm.btnNext.PerformClick();
            frmMain.wizard.targetFolderStep.tbFolder.Text = target;
            frmMain.myForm.btnNext.PerformClick();
            Until(() => frmMain.wizard.Step == 6);
            Pump(100);
        }
    }
}
