/*
 * Lets the user drag a window by pressing and moving the mouse over the form itself or over some
 * of its child controls. The constructor walks the control tree and attaches the same three mouse
 * handlers to every form, panel, group box, label, list box and button it reaches. All handlers
 * share the pressed flag and the press coordinates.
 */
using System.Windows.Forms;

namespace c_FormMover
{
    public class FormMover
    {
        private bool isMouseDown = false;
        private int LastX = 0;
        private int LastY = 0;
        private Form form;
        public FormMover(Form f)
        {
            form = f;
            SearchControl(f);
        }
        private void SearchControl(Control sc)
        {
            // Recursion happens only inside this check, so children of any other control type (a
            // text box, for example) are never wired.
            if(sc is Form || sc is Panel || sc is GroupBox || sc is Label || sc is ListBox || sc is Button)
            {
                sc.MouseDown += new MouseEventHandler(FormMouseDown);
                sc.MouseUp += new MouseEventHandler(FormMouseUp);
                sc.MouseMove += new MouseEventHandler(FormMouseMove);
                foreach (Control subsc in sc.Controls)
                {
                    SearchControl(subsc);
                }
            }
        }
        private void FormMouseDown(object sender, MouseEventArgs e)
        {
            isMouseDown = true;
            // e.X and e.Y are relative to the control that raised the event, not to the screen.
            LastX = e.X;
            LastY = e.Y;
        }
        private void FormMouseUp(object sender, MouseEventArgs e)
        {
            isMouseDown = false;
        }
        private void FormMouseMove(object sender, MouseEventArgs e)
        {
            if(isMouseDown)
            {
                int x = form.Location.X;
                int y = form.Location.Y;
                // The form moves by the pointer's offset from the press point: pressed at (10,10)
                // and moved to (15,12) shifts the form by (5,2), which puts the pointer back at
                // (10,10) within the control, so the next move is measured from there again.
                x += e.X - LastX;
                y += e.Y - LastY;
                form.Location = new System.Drawing.Point(x, y);
            }
        }
    }
}
