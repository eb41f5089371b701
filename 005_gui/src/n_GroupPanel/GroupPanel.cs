/*
 * Lists a group's event functions as buttons and, when one is clicked, creates a linked definition
 * for that event. RefreshEventList scans the current panel's module list for UserFunctionIns items
 * whose GroupMes equals the owner's GMes and whose isEvent is set. It adds one button per match
 * and stores the match in InsList at the button's iMes index. EventButtonMouseDown uses that index
 * to find the event, adds a new definition instance and its end instance to the module list, links
 * the two through Target, and hides the panel.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using n_Shape;
using n_MyObject;
using n_GUICommon;
using n_MyTextBox;
using n_UserFunctionIns;
using n_MyPanel;
using n_VarType;
using n_CharType;
using n_Debug;
using n_MyControl;
using n_GroupList;
using n_MyButton;

namespace n_GroupPanel {
    public class GroupPanel : MyPanel {
        public Group owner;
        public MyTextBox NameTextBox;
        public MyButton DeleteButton;

        /// <summary>
        /// Parallel to the button list: slot i holds the event shown by the button whose iMes is i.
        /// </summary>
        UserFunctionIns[] InsList;

        public GroupPanel(Group h) {
            owner = h;

            BackBrush = new SolidBrush(Color.FromArgb(200, 160, 180, 190));

            Width = 210;
            Height = 50;

            InsList = new UserFunctionIns[10];
        }

        public void RefreshEventList() {
            // Buttons start at y 90 and are 25 apart, and the panel height ends at the next free
            // y, so three events give a Height of 165.
            int y = 90;
            int i = 0;

            // Resetting the count makes a rebuild replace the earlier buttons instead of appending
            // to them.
            MyControlListLength = 0;    //清空子控件表

            //先完成事件按钮的列表
            foreach (MyObject mo in G.CGPanel.myModuleList) {
                if (mo.GroupMes != owner.GMes) continue;
                if (mo is UserFunctionIns == false) continue;
                UserFunctionIns ufi = (UserFunctionIns)mo;
                if (ufi.isEvent == false) continue;
                MyButton mb = new MyButton(this);
                mb.iMes = i;
                // Strips the type prefix so that only the function name shows on the button.
                mb.Text = ufi.UserName.Replace("?void ", "").Replace("?int32 ", "").Replace("?bool ", "").Replace("?Cstring ", "").Replace("?fix ", "");
                mb.X = 10;
                mb.Y = y;
                mb.Width = Width - 20;
                mb.iMes = i;
                mb.MyMouseDown = EventButtonMouseDown;
                AddControl(mb);
                // Doubles the capacity before it overflows, which keeps index i valid for every
                // matching event.
                if (i >= InsList.Length) Array.Resize(ref InsList, InsList.Length * 2);
                InsList[i] = ufi;
                i++;
                y += 25;
            }

            Height = y;
        }

        private void EventButtonMouseDown(object sender) {
            UserFunctionIns ufiEvent = InsList[((MyButton)sender).iMes];
            // An event that already has a linked definition gets no second one, so repeated clicks
            // do nothing.
            if (ufiEvent.Target != null) return;
            UserFunctionIns ufiEventDef = G.CGPanel.GHead.myInsPanel.NewUserFunctionIns(GUICommon.SearchName(G.CGPanel), 0, 0);
            ufiEventDef.UserName = Group.GetFullName(owner.GMes, ufiEvent.UserName);
            ufiEventDef.isNewTick = 3;
            G.CGPanel.myModuleList.Add(ufiEventDef);
            ufiEventDef.InsEnd.Name = GUICommon.SearchName(G.CGPanel);
            ufiEventDef.InsEnd.isNewTick = 3;
            G.CGPanel.myModuleList.Add(ufiEventDef.InsEnd);
            if (ufiEvent.Target != null) {
                ufiEvent.Target.Target = null;
            }
            // Links both ways, so the event and its definition each point to the other.
            ufiEvent.Target = ufiEventDef;
            ufiEventDef.Target = ufiEvent;
            this.Visible = false;
        }

        private void NameTextBoxTextChanged(object sender) {
        }

        private void DeleteButtonMouseDown(object sender) {
        }
    }
}
