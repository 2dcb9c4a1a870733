using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>A fresh copy of the stand-in company data for one test, connected as the host connects.</summary>
    public class StandInCompany : IDisposable
    {
        public static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "sage200-test-" + Guid.NewGuid().ToString("N"));

        public StandInCompany()
        {
            Directory.CreateDirectory(Path.Combine(Folder, "Companies"));
            foreach (var file in Directory.GetFiles(Path.Combine(Bin, "Companies")))
                File.Copy(file, Path.Combine(Folder, "Companies", Path.GetFileName(file)));
            Environment.SetEnvironmentVariable("SAGE200_STUB_DATA", Path.Combine(Folder, "Companies"));
            Sage200Host.Host.Connect();
        }

        public string DataFile => Path.Combine(Folder, "Companies", "StandInTrading.xml");

        /// <summary>Changes the company data file and connects again.</summary>
        public void Edit(Action<XDocument> change)
        {
            var document = XDocument.Load(DataFile);
            change(document);
            document.Save(DataFile);
            Sage200Host.Host.Connect();
        }

        public IEnumerable<XElement> Rows(string table) => XDocument.Load(DataFile).Root.Elements(table);

        /// <summary>Writes a CSV file, creating its folder.</summary>
        public string WriteFile(string relativePath, params string[] lines)
        {
            var path = Path.Combine(Folder, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, lines);
            return path;
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("SAGE200_STUB_DATA", null);
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>Answers message boxes the way a user does, by clicking one of their buttons.</summary>
    public static class Ui
    {
        static readonly FieldInfo MessageText = typeof(MessageBox).GetNestedType("MessageBoxForm", BindingFlags.NonPublic)
            .GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);

        /// <summary>Runs the action, clicking the given buttons on the message boxes it shows, in turn; returns their texts.</summary>
        public static List<string> Answer(Action action, params string[] buttons)
        {
            var seen = new List<string>();
            var answers = new Queue<string>(buttons);
            var timer = new Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                foreach (var box in Application.OpenForms.Cast<Form>().Where(f => MessageText.DeclaringType.IsInstanceOfType(f)).ToList())
                {
                    seen.Add((string)MessageText.GetValue(box));
                    var wanted = answers.Count > 0 ? answers.Dequeue() : "OK";
                    var button = box.Controls.OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == wanted)
                        ?? box.Controls.OfType<Button>().Last();
                    button.PerformClick();
                }
            };
            timer.Start();
            try { action(); }
            finally { timer.Dispose(); }
            return seen;
        }

        /// <summary>Focuses the control and changes it, as a user's click or typing does.</summary>
        public static void Type(Control form, string name, Action<Control> change)
        {
            var control = Find<Control>(form, name);
            control.Focus();
            change(control);
        }

        /// <summary>Focuses the button, so the control left behind validates, and clicks it.</summary>
        public static void Click(Control form, string name)
        {
            var button = Find<Button>(form, name);
            button.Focus();
            button.PerformClick();
        }

        public static T Find<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true).Single();
    }
}
