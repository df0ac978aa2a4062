/*
 * Helpers shared by the forms. Create instantiates the form's null public instance fields whose
 * type is a Control or ToolStripItem, naming each after its field. Pairs places label/control
 * pairs on a fixed grid. HideOnClose turns a user close into a hide, which keeps the instance for
 * reuse.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

namespace MainPanel
{
    /// <summary>
    /// 窗体控件的创建与排布：控件按公有字段创建，Name 取字段名。
    /// </summary>
    static class FormLayout
    {
        public static void Create(object form)
        {
            foreach (FieldInfo f in form.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                // Fields that already hold an object are kept; static fields are not enumerated.
                if (f.GetValue(form) != null)
                    continue;
                if (typeof(Control).IsAssignableFrom(f.FieldType))
                {
                    Control c = (Control)Activator.CreateInstance(f.FieldType);
                    c.Name = f.Name;
                    f.SetValue(form, c);
                }
                else if (typeof(ToolStripItem).IsAssignableFrom(f.FieldType))
                {
                    ToolStripItem t = (ToolStripItem)Activator.CreateInstance(f.FieldType);
                    t.Name = f.Name;
                    f.SetValue(form, t);
                }
            }
        }

        //标签与控件成对排布，每行 cols 对；标签为 null 时只放控件
        public static void Pairs(Control parent, int cols, params Control[] pairs)
        {
            for (int i = 0; i < pairs.Length / 2; i++)
            {
                // Example with cols = 3 and i = 4: column 1, row 1, so x = 258 and y = 50. The
                // label goes to (258, 53) and the control to (383, 50). An odd trailing element is
                // ignored, and a null control throws.
                int x = 8 + (i % cols) * 250, y = 22 + (i / cols) * 28;
                if (pairs[2 * i] != null)
                {
                    pairs[2 * i].SetBounds(x, y + 3, 120, 20);
                    parent.Controls.Add(pairs[2 * i]);
                }
                pairs[2 * i + 1].SetBounds(x + 125, y, 110, pairs[2 * i + 1] is Button ? 26 : pairs[2 * i + 1] is PictureBox ? 22 : pairs[2 * i + 1].Height);
                parent.Controls.Add(pairs[2 * i + 1]);
            }
        }

        //关闭副窗口时只隐藏
        public static void HideOnClose(Form form)
        {
            form.FormClosing += (s, e) =>
            {
                // Only user closes are cancelled; other close reasons, such as application exit,
                // proceed normally.
                if (e.CloseReason == CloseReason.UserClosing)
                {
                    e.Cancel = true;
                    form.Hide();
                }
            };
        }
    }
}
