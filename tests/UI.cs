using System;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace WINAPP.Tests
{
    /// <summary>
    /// Drives Windows Forms from xunit tests (mono + Xvfb): one shared STA thread runs a message
    /// loop; tests run code on it with <see cref="Run"/>, start code that opens a modal dialog with
    /// <see cref="Post"/>, then find and answer the dialog with <see cref="WaitForForm"/>,
    /// <see cref="AnswerMessageBox"/> and <see cref="AnswerFileDialog"/>.
    /// The dialog helpers rely on mono's managed MessageBox and FileDialog forms.
    /// </summary>
    public static class UI
    {
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
        public static int RunTimeoutMs = 60000;

        static readonly object gate = new object();
        static Control marshal;               // a handle owned by the UI thread, used to Invoke
        static Exception pending;             // failure of a posted action or of an event handler

        static Control Marshal { get { lock (gate) { if (marshal == null) Start(); return marshal; } } }

        static void Start()
        {
            var ready = new ManualResetEventSlim();
            Exception startError = null;
            var thread = new Thread(() =>
            {
                try
                {
                    Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
                    Application.ThreadException += (s, e) => Fail(e.Exception);
                    var c = new Control();
                    c.CreateControl();                // creates the handle on this thread
                    marshal = c;
                }
                catch (Exception e) { startError = e; }
                ready.Set();
                // mono lets product code start a nested Application.Run(form) here; when that form closes,
                // mono ends this outer loop too: start it again, the thread lives as long as the process
                while (startError == null) Application.Run();
            }) { IsBackground = true, Name = "WINAPP.Tests UI" };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.Wait();
            EventHandler closeAll = (s, e) => { try { CloseAll(5000); } catch (Exception) { } };
            AppDomain.CurrentDomain.DomainUnload += closeAll;
            AppDomain.CurrentDomain.ProcessExit += closeAll;
            if (startError != null) throw new InvalidOperationException("UI thread did not start (is DISPLAY set? run under xvfb-run)", startError);
        }

        static void Fail(Exception e) { lock (gate) { if (pending == null) pending = e; } }

        /// <summary>Throws (once) what a posted action or an event handler on the UI thread threw.</summary>
        public static void ThrowPending()
        {
            Exception e;
            lock (gate) { e = pending; pending = null; }
            if (e != null) throw new InvalidOperationException("UI thread failed: " + e.Message, e);
        }

        /// <summary>Runs <paramref name="f"/> on the UI thread, waits, and rethrows its exception here.</summary>
        public static T Run<T>(Func<T> f)
        {
            var m = Marshal;
            if (!m.InvokeRequired) return f();
            T result = default(T);
            ExceptionDispatchInfo error = null;
            var done = new ManualResetEventSlim();
            m.BeginInvoke((MethodInvoker)(() =>
            {
                try { result = f(); }
                catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                finally { done.Set(); }
            }));
            if (!done.Wait(RunTimeoutMs))
                throw new TimeoutException("UI.Run: the UI thread did not answer within " + RunTimeoutMs + " ms");
            if (error != null) error.Throw();
            return result;
        }

        public static void Run(Action a) { Run(() => { a(); return 0; }); }

        /// <summary>Starts <paramref name="a"/> on the UI thread without waiting (for code that opens a
        /// modal dialog). The task completes when <paramref name="a"/> returns; its exception is kept
        /// and thrown by the next <see cref="Wait"/>, <see cref="WaitForForm"/> or <see cref="ThrowPending"/>.</summary>
        public static Task Post(Action a)
        {
            var done = new TaskCompletionSource<bool>();
            Marshal.BeginInvoke((MethodInvoker)(() =>
            {
                try { a(); }
                catch (Exception e) { Fail(e); }
                finally { done.SetResult(true); }
            }));
            return done.Task;
        }

        /// <summary>Waits until a posted action has returned (its dialogs answered), then throws what it threw.</summary>
        public static void Wait(Task posted, int timeoutMs = 10000)
        {
            if (!posted.Wait(timeoutMs))
            {
                ThrowPending();
                throw new TimeoutException("The posted action did not return within " + timeoutMs + " ms. Open forms: " + OpenForms());
            }
            ThrowPending();
        }

        /// <summary>Waits until a visible open form matches (the match runs on the UI thread).</summary>
        public static Form WaitForForm(Func<Form, bool> match, int timeoutMs = 10000)
        {
            var until = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (true)
            {
                ThrowPending();
                var form = Run(() => Application.OpenForms.Cast<Form>().ToList().FirstOrDefault(f => f.Visible && match(f)));
                if (form != null) return form;
                if (DateTime.UtcNow > until)
                    throw new TimeoutException("No matching form within " + timeoutMs + " ms. Open forms: " + OpenForms());
                Thread.Sleep(50);
            }
        }

        static string OpenForms()
        {
            var open = Run(() => string.Join("; ", Application.OpenForms.Cast<Form>()
                .Select(f => f.GetType().FullName + " \"" + f.Text + "\"" + (f.Visible ? "" : " (hidden)"))));
            return open.Length == 0 ? "none" : open;
        }

        /// <summary>Waits for mono's MessageBox form, clicks the button for <paramref name="answer"/>
        /// and returns the message text (mono keeps it in MessageBoxForm.msgbox_text; Text is the caption).</summary>
        public static string AnswerMessageBox(DialogResult answer = DialogResult.OK, int timeoutMs = 10000)
        {
            var form = WaitForForm(f => f.GetType().Name.Contains("MessageBox"), timeoutMs);
            return Run(() =>
            {
                var text = (string)form.GetType().GetField("msgbox_text", Any).GetValue(form);
                var buttons = (Button[])form.GetType().GetField("buttons", Any).GetValue(form);
                // mono's buttons do not all carry their DialogResult (Yes has None, No has Cancel): match the caption
                var button = buttons.FirstOrDefault(b => b != null && string.Equals(b.Text.Replace("&", ""), answer.ToString(), StringComparison.OrdinalIgnoreCase));
                if (button == null)
                    throw new InvalidOperationException("MessageBox \"" + text + "\" has no " + answer + " button, only: "
                        + string.Join(", ", buttons.Where(b => b != null).Select(b => b.Text)));
                button.PerformClick();
                return text;
            });
        }

        /// <summary>Waits for mono's open/save file dialog, types <paramref name="path"/> into its file
        /// name box and presses Open/Save; a null path presses Cancel. Returns the dialog's title.</summary>
        public static string AnswerFileDialog(string path, int timeoutMs = 10000)
        {
            var form = WaitForForm(f => OwnerOf(f) is FileDialog, timeoutMs);
            return Run(() =>
            {
                var dialog = (FileDialog)OwnerOf(form);
                var title = form.Text;
                if (path == null)
                    Field<Button>(dialog, "cancelButton").PerformClick();
                else
                {
                    Field<ComboBox>(dialog, "fileNameComboBox").Text = path;
                    Field<Button>(dialog, "openSaveButton").PerformClick();
                }
                return title;
            });
        }

        // mono shows a CommonDialog in a CommonDialog+DialogForm whose 'owner' field is the dialog
        static object OwnerOf(Form f)
        {
            var field = f.GetType().GetField("owner", Any);
            return field != null && typeof(CommonDialog).IsAssignableFrom(field.FieldType) ? field.GetValue(f) : null;
        }

        static T Field<T>(object o, string name)
        {
            for (var t = o.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(name, Any | BindingFlags.DeclaredOnly);
                if (f != null) return (T)f.GetValue(o);
            }
            throw new MissingFieldException(o.GetType().FullName, name);
        }

        /// <summary>Closes every open form, modal dialogs first (innermost first), waits until none is left,
        /// then throws what the UI thread threw meanwhile. A test calls it when done (e.g. in Dispose) so
        /// that a failed test leaves no dialog behind. Also run when the test domain or the process ends:
        /// mono does not exit while a modal loop still runs.</summary>
        public static void CloseAll(int timeoutMs = 10000)
        {
            if (marshal == null) return;
            var until = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (Run(() =>
            {
                var forms = Application.OpenForms.Cast<Form>().ToList();
                var modal = forms.LastOrDefault(f => f.Modal);
                if (modal != null) modal.DialogResult = DialogResult.Cancel;
                else foreach (var f in forms) f.Close();
                return forms.Count;
            }) > 0)
            {
                if (DateTime.UtcNow > until) throw new TimeoutException("UI.CloseAll: still open: " + OpenForms());
                Thread.Sleep(20);
            }
            ThrowPending();
        }

        /// <summary>First control under <paramref name="root"/> (depth first, root included) of type T
        /// that matches. Call it on the UI thread (inside Run).</summary>
        public static T FindControl<T>(Control root, Func<T, bool> match = null) where T : Control
        {
            var t = root as T;
            if (t != null && (match == null || match(t))) return t;
            foreach (Control child in root.Controls)
            {
                var found = FindControl(child, match);
                if (found != null) return found;
            }
            return null;
        }
    }
}
