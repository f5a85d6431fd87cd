/*
 * Runs Windows Forms test code on a fresh STA thread and rethrows any failure on the caller. The
 * other helpers run inside that thread to pump messages, find controls, invoke members by
 * reflection and close message boxes. AnswerMessageBoxes needs the action to pump messages,
 * because its timer only ticks on the thread that created it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs test bodies on a UI thread and answers the message boxes they raise.</summary>
internal static class Ui
{
    public static void Run(Action body)
    {
        // The thread stores its failure here, and after Join it is rethrown through
        // ExceptionDispatchInfo, which keeps the original stack trace.
        Exception error = null;
        var thread = new Thread(() =>
        {
            try { body(); }
            catch (Exception ex) { error = ex; }
        });
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        thread.Join();
        if (error != null)
            ExceptionDispatchInfo.Capture(error).Throw();
    }

    /// <summary>
    /// With the default of 5, this handles queued messages five times, sleeping about 50 ms in
    /// total.
    /// </summary>
    public static void Pump(int times = 5)
    {
        for (int i = 0; i < times; i++)
        {
            Application.DoEvents();
            Thread.Sleep(10);
        }
    }

    public static T Find<T>(Control root, string name) where T : Control
    {
        // Searches all descendants; a missing name throws IndexOutOfRangeException instead of
        // returning null.
        return (T)root.Controls.Find(name, true)[0];
    }

    public static object Call(object target, string method, params object[] args)
    {
        // An unknown name makes GetMethod return null, so Invoke then throws
        // NullReferenceException.
        return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                     .Invoke(target, args);
    }

    /// <summary>Runs the action, closing each message box it shows; returns their texts.</summary>
    public static List<string> AnswerMessageBoxes(Action action)
    {
        var texts = new List<string>();
        var timer = new System.Windows.Forms.Timer { Interval = 50 };
        timer.Tick += delegate
        {
            // Copies OpenForms first, because closing a form changes that collection while it is
            // being enumerated.
            foreach (Form form in new List<Form>(EnumerateForms()))
            {
                // Only forms with a private msgbox_text field count as message boxes; every other
                // form stays open.
                FieldInfo field = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                if (field == null)
                    continue;
                texts.Add((string)field.GetValue(form));
                form.DialogResult = DialogResult.OK;
                form.Close();
            }
        };
        timer.Start();
        try { action(); }
        finally { timer.Stop(); timer.Dispose(); }
        return texts;
    }

    private static IEnumerable<Form> EnumerateForms()
    {
        foreach (Form form in Application.OpenForms)
            yield return form;
    }
}
