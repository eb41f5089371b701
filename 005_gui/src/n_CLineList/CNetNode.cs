/*
 * Holds one node of a routing net: its coordinates plus two fixed-size lists of pin objects.
 * AddObject fills PinList, and CopyList seeds the working list F_PinList from it. AddNet then
 * merges another node's F_PinList into this one, re-stamping each moved pin with this node's Index
 * and emptying the source list. Show and ShowF render the two lists as text.
 */
using System;
using n_HardModule;
namespace n_CLineList
{
    //======================================================================
    //       CNetNode类
    //       布线网络的节点
    //       用于表示互连中的bus
    //======================================================================
    public class CNetNode
    {
        /// <summary>
        /// PinList and F_PinList share this capacity, so adding a 501st entry to either throws
        /// IndexOutOfRangeException.
        /// </summary>
        private const int MaxCrossNumber = 500;
        public int Index;
        public int X, Y;
        public object[] PinList; 
        public int PinNumber;
        public object[] F_PinList; 
        public int F_PinNumber;
	    public CNetNode(int i)
	    {
            Index = i;
            PinList = new object[MaxCrossNumber];
            PinNumber = 0;
            F_PinList = new object[MaxCrossNumber];
            F_PinNumber = 0;
	    }
        //把所有该节点上的PinList拷贝到F_PinList中
        public void CopyList()
        {
            // Overwrites F_PinList from slot 0, so any earlier working entries are discarded once
            // F_PinNumber is reset to PinNumber.
            for (int i = 0; i < PinNumber; i++)
            {
                F_PinList[i] = PinList[i];
            }
            F_PinNumber = PinNumber;
        }
        //把n中的各种引脚，加到该节点中，同时改变他们的布线网络号为当前节点的编号
        public void AddNet(CNetNode n)
        {
            for (int i = 0; i < n.F_PinNumber; i++)
            {
                this.F_PinList[this.F_PinNumber] = n.F_PinList[i];
                this.F_PinNumber=this.F_PinNumber+1;
                // A pin may be a CPort, whose TempNetIndex is updated, or a Port, whose Net_Index
                // is updated; any other object is moved unchanged.
                if (n.F_PinList[i] is n_CLineList.CPort)
                {
                    n_CLineList.CPort i_cport = (n_CLineList.CPort)(n.F_PinList[i]);
                    i_cport.TempNetIndex = this.Index;
                }
                if (n.F_PinList[i] is n_HardModule.Port)
                {
                    n_HardModule.Port i_port = (n_HardModule.Port)(n.F_PinList[i]);
                    i_port.Net_Index =this.Index;
                }
            }
            // Only the count is cleared; the source array still holds the references, but nothing
            // reads past F_PinNumber.
            n.F_PinNumber = 0;
        }
        //设置该点的坐标
        public void SetPoint(int x, int y)
        {
            X = x;
            Y = y;
        }
        //增加布线接点
        public void AddObject(object o)
        {
            // Only Port objects get their Net_Index set here; CPort entries are stored unchanged.
            if (o is n_HardModule.Port)
            {
                n_HardModule.Port i_port = (n_HardModule.Port)o;
                i_port.Net_Index = this.Index;
            }
            PinList[PinNumber] = o;
            PinNumber++;
        }
        public string Show()
        {
            string i_str;
            i_str = X.ToString() + "," + Y.ToString() + "  ";
            for (int i = 0; i < PinNumber; i++)
            {
                if (PinList[i] is n_HardModule.Port)
                {
                    n_HardModule.Port o_port = (n_HardModule.Port)PinList[i];
                    i_str = i_str +
                        "P:" + o_port.Owner.Name + "." + o_port.Name + "," +
                        o_port.I_Addr + "  ";
                }
                else
                {
                    // Every entry that is not a Port is assumed to be a CPort; any other type
                    // throws InvalidCastException.
                    n_CLineList.CPort i_cell = (n_CLineList.CPort)PinList[i];
                    i_str = i_str +
                        "C:" + i_cell.Index + "-" + i_cell.iidx + "  ";
                }
            }
            return i_str;
        }

        public string ShowF()
        {
            // Unlike Show, this omits the coordinates and the Port's I_Addr.
            string i_str="";
            for (int i = 0; i < F_PinNumber; i++)
            {
                 if (F_PinList[i] is n_HardModule.Port)
                {
                    n_HardModule.Port o_port = (n_HardModule.Port)F_PinList[i];
                    i_str = i_str +
                        "P:" + o_port.Owner.Name + "." + o_port.Name + "  ";
                }
                else
                {
                    n_CLineList.CPort i_cell = (n_CLineList.CPort)F_PinList[i];
                    i_str = i_str +
                        "C:" + i_cell.Index + "-" + i_cell.iidx + "  ";
                }
            }
            return i_str;
        }
    }
}
