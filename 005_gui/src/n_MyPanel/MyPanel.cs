/*
 * Serves as the base panel, drawn as a rounded rectangle that holds child controls in a fixed
 * array with a separate count. Draw, MouseDown, MouseUp and MouseMove do nothing while Visible is
 * false. Otherwise they pass the call on to each non-null, visible child, with mouse coordinates
 * made relative to the panel's top-left corner. Removing a control leaves a null slot that every
 * loop skips. The two validation helpers report the first problem they find through
 * Warning.WarningMessage and return true for bad input.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using n_Shape;
using n_MyObject;
using n_GUICommon;
using n_MyTextBox;
using n_UserFunctionIns;
using n_VarType;
using n_CharType;
using n_Debug;
using n_MyControl;

namespace n_MyPanel {
    public class MyPanel {
        public Pen MouseOnPen;

        public float X, Y, Width, Height;

        protected Brush BackBrush;

        protected bool isMouseOn;

        public bool Visible;

        protected MyControl[] MyControlList;
        protected int MyControlListLength;
        public static bool ExistPanel;  //鼠标是否及进某个Panel的范围, 这将影响右键菜单在InputPanel-onMouseDown的生成事件: 空白处右键才应该生成右键菜单

        public MyPanel() {
            X = 0;
            Y = 0;
            Width = 100;
            Height = 300;
            isMouseOn = false;
            Visible = true;
            BackBrush = new SolidBrush(Color.FromArgb(50, 0, 255, 0));
            MyControlList = new MyControl[50];
            MyControlListLength = 0;
            MouseOnPen = Pens.Black;
        }

        /// <summary>
        /// Only resets the count, so old references stay in the array until AddControl overwrites
        /// them.
        /// </summary>
        public void ClearControl() {
            MyControlListLength = 0;
        }

        /// <summary>
        /// Nulls every matching slot but neither compacts the array nor lowers the count, so the
        /// indexes of other controls stay the same.
        /// </summary>
        public void RemoveControl(MyControl m) {
            for (int i = 0; i < MyControlListLength; i++) {
                if (MyControlList[i] == null) continue;
                if (MyControlList[i] == m) {
                    MyControlList[i] = null;
                }
            }
        }

        /// <summary>
        /// Always appends at the current count; slots nulled by RemoveControl are not reused.
        /// </summary>
        public void AddControl(MyControl c) {
            MyControlList[MyControlListLength] = c;
            MyControlListLength++;
        }

        /// <summary>
        /// Bounds are inclusive: for X 10 and Width 210, both mX 10 and mX 220 count as inside.
        /// </summary>
        public bool MouseIsInside(float mX, float mY) {
            if (mX >= X && mX <= X + Width && mY >= Y && mY <= Y + Height) return true;
            else return false;
        }

        public void Draw(Graphics g) {
            if (Visible == false) return;
            // Any visible panel that is drawn sets the shared flag to true.
            ExistPanel = true;

            RectangleF rect1 = new RectangleF(X, Y, Width, Height);
            GraphicsPath path = Shape.CreateRoundedRectanglePath(rect1);
            g.FillPath(BackBrush, path);

            if (isMouseOn) {
                g.DrawPath(MouseOnPen, path);
            } else {
                g.DrawPath(Pens.Gray, path);
            }

            for (int i = 0; i < MyControlListLength; i++) {
                if (MyControlList[i] == null) continue;
                if (MyControlList[i].Visible == false) continue;
                MyControlList[i].Draw(g);
            }
        }

        /// <summary>
        /// Returns true whenever the point lies inside a visible panel, even if no child reacts. A
        /// click at (30,120) on a panel at (10,20) reaches each child as (20,100).
        /// </summary>
        public bool MouseDown(float mX, float mY) {
            if (Visible == false) return false;
            if (MouseIsInside(mX, mY) == false) return false;
            float x = X, y = Y;
            for (int i = 0; i < MyControlListLength; i++) {
                if (MyControlList[i] == null) continue;
                if (MyControlList[i].Visible == false) continue;
                MyControlList[i].MouseDown(mX - x, mY - y);
            }
            return true;
        }

        /// <summary>
        /// Has no bounds test, so children get the release even when the pointer has left the
        /// panel.
        /// </summary>
        public void MouseUp(float mX, float mY) {
            if (Visible == false) return;
            for (int i = 0; i < MyControlListLength; i++) {
                if (MyControlList[i] == null) continue;
                if (MyControlList[i].Visible == false) continue;
                MyControlList[i].MouseUp(mX - X, mY - Y);
            }
        }

        /// <summary>
        /// Updates the hover state used by Draw for the border pen, and passes moves to children
        /// only while the pointer is inside.
        /// </summary>
        public bool MouseMove(float mX, float mY) {
            if (Visible == false) return false;
            if (MouseIsInside(mX, mY) == true) {
                isMouseOn = true;
                for (int i = 0; i < MyControlListLength; i++) {
                    if (MyControlList[i] == null) continue;
                    if (MyControlList[i].Visible == false) continue;
                    MyControlList[i].MouseMove(mX - X, mY - Y);
                }
            } else {
                isMouseOn = false;
            }

            return isMouseOn;
        }

        /// <summary>
        /// Checks run in order and stop at the first failure. The empty check comes first, so
        /// NewName[0] below always has a character to read. "3abc" fails the leading-digit test,
        /// and "a b" fails the whitespace test.
        /// </summary>
        protected bool isNameError(string OldName, string NewName) {
            if (NewName == "") {
                Warning.WarningMessage = "模块名称不能为空, 请修改为一个新名字: " + OldName + " -> " + NewName;
                return true;
            }
            // The new name is checked against every name already used in the current panel's
            // module list.
            if (G.CGPanel.myModuleList.NameisUsed(NewName)) {
                Warning.WarningMessage = "模块名称不能和其他模块重名, 请修改为一个新名字: " + OldName + " -> " + NewName;
                return true;
            }
            if (NewName[0] >= '0' && NewName[0] <= '9') {
                Warning.WarningMessage = "模块名称不能以纯数字开始: " + OldName + " -> " + NewName;
                return true;
            }
            if (NewName.IndexOf(' ') != -1 || NewName.IndexOf('\t') != -1) {
                Warning.WarningMessage = "模块名称中出现了空格或者制表符: " + OldName + " -> " + NewName;
                return true;
            }
            for (int i = 0; i < NewName.Length; i++) {
                char c = NewName[i];
                if (CharType.isLetterOrNumber(c) == false) {
                    Warning.WarningMessage = "名字中包含了非法字符: " + c + " (" + (int)c + ")";
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Accepts only characters that CharType.isNumber allows, plus '-', '.', 'x' and 'X'. Their
        /// order is not checked, so for example "1-." passes as long as '1' is accepted.
        /// </summary>
        protected bool isNumberError(string OldName, string NewName) {
            if (NewName == "") {
                Warning.WarningMessage = "数值不能为空, 请修改: " + OldName + " -> " + NewName;
                return true;
            }
            if (NewName.IndexOf(' ') != -1 || NewName.IndexOf('\t') != -1) {
                Warning.WarningMessage = "数值中出现了空格或者制表符: " + OldName + " -> " + NewName;
                return true;
            }
            for (int i = 0; i < NewName.Length; i++) {
                char c = NewName[i];
                if (CharType.isNumber(c) == false
                    && c != '-'
                    && c != '.'
                    && c != 'x'
                    && c != 'X'
                ) {
                    Warning.WarningMessage = "数值中包含了非法字符: " + c + " (" + (int)c + ") -> " + NewName;
                    return true;
                }
            }
            return false;
        }

    }
}
