using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// The window tests share one Windows Forms thread state and the quick save tests the working folder.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GalaxyForge.Tests
{
    /// <summary>
    /// A new folder for a test's files, deleted after it.
    /// </summary>
    sealed class TestFolder : IDisposable
    {
        public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "galaxyforge-" + Guid.NewGuid().ToString("N"));

        public TestFolder()
        {
            Directory.CreateDirectory(Path);
        }

        public string File(string name)
        {
            return System.IO.Path.Combine(Path, name);
        }

        public void Dispose()
        {
            Directory.Delete(Path, true);
        }
    }

    static class Mouse
    {
        /// <summary>
        /// Presses the left button at the point, optionally moves it with the button held, and
        /// lets it go, as Windows Forms tells a control.
        /// </summary>
        public static void Drag(Control control, int x, int y, int toX, int toY)
        {
            Raise(control, "OnMouseDown", x, y);
            if (toX != x || toY != y)
                Raise(control, "OnMouseMove", toX, toY);
            Raise(control, "OnMouseUp", toX, toY);
        }

        public static void Click(Control control, int x, int y)
        {
            Drag(control, x, y, x, y);
        }

        public static void PressKey(Control control, Keys key)
        {
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(control, new object[] { new KeyEventArgs(key) });
        }

        static void Raise(Control control, string method, int x, int y)
        {
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
        }
    }
}
