using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Nordeza.Tests
{
    /// <summary>The program's main window, created and loaded as Program does, in a fresh working directory.</summary>
    public sealed class App : IDisposable
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
        public readonly frmMain Form;
        public readonly string Dir;

        public App(bool load = true, string dir = null)
        {
            Dir = dir ?? Path.Combine(Path.GetTempPath(), "nordeza-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            Environment.CurrentDirectory = Dir;
            Form = new frmMain();
            if (load)
            {
                Form.Show();
                Pump();
            }
        }

        public object Call(string method, params object[] args)
        {
            MethodInfo info = typeof(frmMain).GetMethods(Members).First(m => m.Name == method && m.GetParameters().Length == args.Length
                && m.GetParameters().Select((p, i) => args[i] == null || p.ParameterType.IsInstanceOfType(args[i])).All(ok => ok));
            try
            {
                return info.Invoke(Form, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        public void Click(string method) { Call(method, Form, EventArgs.Empty); }

        public T Find<T>(string name) where T : Control { return (T)Form.Controls.Find(name, true)[0]; }

        public Syncfusion.Windows.Forms.ButtonAdv Key(int keyBlockPos)
        {
            return Get<Panel>("keyboardPanel").Controls.Cast<Control>().OfType<Syncfusion.Windows.Forms.ButtonAdv>().First(b => (string)b.Tag == keyBlockPos.ToString());
        }

        public T Get<T>(string field) { return (T)typeof(frmMain).GetField(field, Members).GetValue(Form); }

        public string Log { get { return File.Exists("keyboard.log") ? File.ReadAllText("keyboard.log") : ""; } }

        public void ClearLog() { File.Delete("keyboard.log"); }

        public List<object[]> Query(string sql)
        {
            var rows = new List<object[]>();
            using (var con = new SQLiteConnection("data source=nordeza.sqlite;Version=3"))
            {
                con.Open();
                using (var cmd = new SQLiteCommand(sql, con))
                using (var reader = cmd.ExecuteReader())
                    while (reader.Read())
                    {
                        var row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        rows.Add(row);
                    }
            }
            return rows;
        }

        public static void Pump()
        {
            for (int i = 0; i < 20; i++)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(5);
            }
        }

        public void Dispose()
        {
            Get<System.Timers.Timer>("refreshTimer").Stop();
            Get<System.Timers.Timer>("pollTimer").Stop();
            Form.Close();
            Form.Dispose();
            Pump();
        }
    }

    /// <summary>Answers the modal dialogs (message boxes, the keyboard-not-connected dialog) that an action opens, and tells what they said.</summary>
    public static class Dialogs
    {
        public static List<string> Answer(DialogResult answer, Action action)
        {
            var seen = new List<string>();
            var timer = new Timer { Interval = 50 };
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (!form.Modal)
                        continue;
                    seen.Add(form.Text + ": " + string.Join(" ", form.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                        .Where(f => f.FieldType == typeof(string)).Select(f => f.GetValue(form))) + " " + string.Join(" ", form.Controls.Cast<Control>().Select(c => c.Text)));
                    form.DialogResult = answer;
                    form.Close();
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                timer.Stop();
            }
            return seen;
        }
    }
}
