/*
 * Tracks links from event sources (MyFileObject) to event boxes (EventIns) on the canvas and draws
 * a line for each. Links are added by name only and resolved lazily: Draw calls SearchNoteData for
 * unresolved entries. Any entry that still cannot be matched is removed, reported in the warning
 * message and blanked out in the source's own event table. Removed entries become null slots that
 * Add reuses, and Length marks the end of the used part of the array.
 */
namespace n_EventLink
{
    using System.Windows.Forms;
    using System.Drawing;

    public class EventLink
    {
        /// <summary>
        /// Shared canvas object list, searched when resolving links by name.
        /// </summary>
        private n_MyObjectList.MyObjectList mModuleList;
        private n_GroupList.GroupList mGroupList;
        private ELNote[] EventList;
        private int Length;
        public EventLink(n_MyObjectList.MyObjectList vModuleList, n_GroupList.GroupList vGroupList)
        {
            mModuleList = vModuleList;
            mGroupList = vGroupList;
            EventList = new ELNote[100];
            Length = 0;
        }

        /// <summary>
        /// Only resets the count; old entries past Length are ignored and overwritten by later
        /// Adds.
        /// </summary>
        public void Clear()
        {
            Length = 0;
        }

        /// <summary>
        /// Matches on the source object first, then on the target box's EventEntry; returns null
        /// when no entry matches.
        /// </summary>
        public n_EventIns.EventIns GetEvent(n_MyFileObject.MyFileObject m, string EventMes)
        {
            for (int a = 0; a < Length; a++)
            {
                if (EventList[a] == null)
                {
                    continue;
                }

                if (EventList[a].EventSource == m)
                {
                    n_EventIns.EventIns e = (n_EventIns.EventIns)EventList[a].Target;
                    if (e.EventEntry == EventMes)
                    {
                        return e;
                    }
                }
            }

            return null;
        }

        public void Add(ELNote n)
        {
            // A freed slot below Length is reused first; otherwise the entry is appended, and the
            // array doubles when full, e.g. from 100 slots to 200.
            for (int a = 0; a < Length; a++)
            {
                if (EventList[a] == null)
                {
                    EventList[a] = n;
                    return;
                }
            }

            if (Length >= EventList.Length)
            {
                System.Array.Resize(ref EventList, EventList.Length * 2);
            }
            EventList[Length] = n;
            Length++;
        }

        /// <summary>
        /// Removes every entry whose target box belongs to the given source and whose inner name
        /// matches, and detaches that box from its owner; entries with no target are reported and
        /// skipped.
        /// </summary>
        public void Delete(n_MyFileObject.MyFileObject on, string InnerName)
        {
            for (int a = 0; a < Length; a++)
            {
                if (EventList[a] == null)
                {
                    continue;
                }

                if (EventList[a].Target == null)
                {
                    n_Debug.Warning.BUG("事件删除异常: " + EventList[a].isOK + " " + EventList[a].InnerName + " " + EventList[a].ModuleName + " " + EventList[a].TargetName);
                    continue;
                }

                if (((n_EventIns.EventIns)EventList[a].Target).owner != on)
                {
                    continue;
                }

                if (EventList[a].InnerName != InnerName)
                {
                    continue;
                }

                ((n_EventIns.EventIns)EventList[a].Target).owner = null;

                EventList[a] = null;
            }
        }

        public void Draw(Graphics g)
        {
            for (int a = 0; a < Length; a++)
            {
                if (EventList[a] == null)
                {
                    continue;
                }

                // Unresolved entries get one lookup per draw; if it fails, the link is dropped for
                // good.
                if (EventList[a].isOK == false)
                {
                    SearchNoteData(EventList[a]);

                    if (EventList[a].isOK == false)
                    {//没找到星辰!!!
                        n_Debug.Warning.WarningMessage += "\n由于找不到目标事件框, 以下事件被删除, 如需要请重新添加此事件:\n"
                            + EventList[a].ModuleName + "." + EventList[a].TargetName + " (" + EventList[a].InnerName + ")\n";
                        n_MyFileObject.MyFileObject ll = EventList[a].EventSource;
                        // Blanks column 0 of each row in the source's event table whose column 2
                        // holds this inner name.
                        for (int b = 0; ll != null && b < ll.EventList.Length; b++)
                        {
                            if (ll.EventList[b][2] == EventList[a].InnerName)
                            {
                                //--删除这个事件
                                ll.EventList[b][0] = "";
                            }
                        }

                        EventList[a] = null;
                        continue;
                    }
                }

                if (EventList[a].Target is n_EventIns.EventIns)
                {
                    n_EventIns.EventIns ll = (n_EventIns.EventIns)EventList[a].Target;

                    n_MyFileObject.MyFileObject sss = EventList[a].EventSource;

                    // When the target box's stored source name differs from the source's current
                    // Name, its EventEntry is rebuilt as Name, underscore and event type, e.g.
                    // Button1 and Click give Button1_Click.
                    if (ll.EventSource != sss.Name)
                    {
                        ll.EventEntry = sss.Name + "_" + ll.EventType;
                    }

                    // A target box flagged as deleted removes the link and blanks the matching
                    // rows in the source's table, as for unresolved links.
                    if (ll.isDeleted == true)
                    {
                        for (int b = 0; b < EventList[a].EventSource.EventList.Length; b++)
                        {
                            if (sss.EventList[b][2] == EventList[a].InnerName)
                            {
                                sss.EventList[b][0] = "";
                            }
                        }
                        EventList[a] = null;
                    }
                    else if (ll.GroupMes != null && sss.GroupMes == ll.GroupMes && ll.GroupVisible == false && sss.GroupVisible == false)
                    {
                        // No line is drawn when both ends share a group and both have that group
                        // hidden.
                        continue;
                    }
                    else
                    {
                        n_Shape.Shape.DrawEventLine(g, mGroupList, sss, ll);
                    }
                }
            }
        }

        /// <summary>
        /// Makes two passes over the object list. The first MyFileObject whose Name equals
        /// ModuleName becomes the source. Then the first EventIns whose EventEntry equals
        /// TargetName becomes the target, gets the source as owner and marks the entry resolved. If
        /// no box matches, isOK stays false even when a source was found.
        /// </summary>
        private void SearchNoteData(ELNote e)
        {
            foreach (object n in mModuleList)
            {
                n_MyObject.MyObject m0 = (n_MyObject.MyObject)n;
                if (!(m0 is n_MyFileObject.MyFileObject))
                {
                    continue;
                }

                n_MyFileObject.MyFileObject m = (n_MyFileObject.MyFileObject)m0;
                if (m.Name != e.ModuleName)
                {
                    continue;
                }

                e.EventSource = m;
                break;
            }

            foreach (object n in mModuleList)
            {
                n_MyObject.MyObject m0 = (n_MyObject.MyObject)n;
                if (!(m0 is n_EventIns.EventIns))
                {
                    continue;
                }

                n_EventIns.EventIns m = (n_EventIns.EventIns)m0;
                if (m.EventEntry != e.TargetName)
                {
                    continue;
                }

                m.owner = e.EventSource;
                e.Target = m;
                e.isOK = true;
                break;
            }
        }

    }

    //Event Link Note
    public class ELNote
    {
        public string ModuleName;
        public string InnerName;
        public string TargetName;
        public bool isOK;
        public n_MyFileObject.MyFileObject EventSource;
        public n_MyObject.MyObject Target;

        /// <summary>
        /// Starts unresolved with no source or target; EventLink.Draw fills these in by name.
        /// </summary>
        public ELNote(string mN, string eN, string tN)
        {
            ModuleName = mN;
            InnerName = eN;
            TargetName = tN;
            EventSource = null;
            Target = null;
            isOK = false;
        }
    }
}
