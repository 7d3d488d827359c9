using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// The windows share static state and one display, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EasyStat.Tests
{
    /// <summary>
    /// Drives the windows as a user does. Under Mono a modal dialog or a message box is a form in
    /// Application.OpenForms, so a timer answers each one in turn while the click that opened it
    /// runs.
    /// </summary>
    internal static class Ui
    {
        public static T Find<T>(Control root, string name) where T : Control
        {
            return (T)root.Controls.Find(name, true).Single();
        }

        public static void Click(Control root, string name)
        {
            Find<Button>(root, name).PerformClick();
        }

        /// <summary>
        /// Calls a private event handler of a form, as the control wired to it does.
        /// </summary>
        public static void Raise(Form form, string handler, object sender)
        {
            form.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new[] { sender, null });
        }

        /// <summary>
        /// Runs the action and answers the modal forms it opens, in order. A form that no answer
        /// is left for is closed and fails the test, as does an answer left unused.
        /// </summary>
        public static void WithDialogs(Action action, params Action<Form>[] answers)
        {
            var pending = new Queue<Action<Form>>(answers);
            var seen = new HashSet<Form>();
            var unexpected = new List<string>();
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    var dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f.Visible && !seen.Contains(f));
                    if (dialog == null)
                    {
                        return;
                    }
                    seen.Add(dialog);
                    if (pending.Count > 0)
                    {
                        pending.Dequeue()(dialog);
                    }
                    else
                    {
                        unexpected.Add(dialog.Text + " " + MessageText(dialog));
                        dialog.Close();
                    }
                };
                timer.Start();
                action();
            }
            Assert.Empty(unexpected);
            Assert.Empty(pending);
        }

        /// <summary>
        /// Answers a file dialog by typing the path into its file name box and pressing Open or
        /// Save.
        /// </summary>
        public static Action<Form> ChooseFile(string path)
        {
            return dialog =>
            {
                var controls = All(dialog).ToList();
                controls.OfType<ComboBox>().Single(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                controls.OfType<Button>().Single(b => b.Text == "Open" || b.Text == "Save").PerformClick();
            };
        }

        /// <summary>
        /// Answers a message box with OK, keeping its text.
        /// </summary>
        public static Action<Form> ReadMessage(List<string> messages)
        {
            return box =>
            {
                messages.Add(MessageText(box));
                All(box).OfType<Button>().Single(b => b.Text == "OK").PerformClick();
            };
        }

        /// <summary>
        /// Starts a program through its Main and returns its main window once shown, closing it.
        /// </summary>
        public static Form Start(Assembly program)
        {
            var before = Application.OpenForms.Cast<Form>().ToList();
            Form shown = null;
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    shown = Application.OpenForms.Cast<Form>().Except(before).FirstOrDefault(f => f.Visible);
                    shown?.Close();
                };
                timer.Start();
                program.EntryPoint.Invoke(null, null);
            }
            return shown;
        }

        public static string TempDirectory()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        }

        private static string MessageText(Form box)
        {
            return box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(box) as string;
        }

        private static IEnumerable<Control> All(Control root)
        {
            foreach (Control control in root.Controls)
            {
                yield return control;
                foreach (Control child in All(control))
                {
                    yield return child;
                }
            }
        }
    }
    /// <summary>
    /// Equal to within 1e-6.
    /// </summary>
    internal class Rounded : IEqualityComparer<double>
    {
        public bool Equals(double x, double y)
        {
            return Math.Abs(x - y) < 1e-6;
        }

        public int GetHashCode(double value)
        {
            return 0;
        }
    }
}
