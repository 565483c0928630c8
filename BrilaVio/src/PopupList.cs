/*
 * Holds open popups in a fixed number of slots, with one lock guarding every read and write so
 * that threads can add, look up and remove popups concurrently. A null slot is free, popups are
 * found by Guid, and removing a popup frees its slot for the next Add.
 */
namespace BrilaVio
{
    public partial interface IPopup
    {
        public string Number { get; set; }

        public void DisposeParent();
    }

    internal class PopupList
    {
        private IPopup[] array;
        private object arrayLock = new object();

        public PopupList(int size)
        {
            array = new IPopup[size];

            for(int i = 0; i < array.Length; i++)
            {
                array[i] = null;
            }
        }

        /// <summary>
        /// Fills the first free slot and returns its index, or -1 when every slot is taken; with
        /// size 3 and slots 0 and 2 in use, the popup goes to slot 1.
        /// </summary>
        public int Add(IPopup popup)
        {
            lock(arrayLock) {
                var i = -1;
                for(int j = 0; j < array.Length; j++)
                {
                    if (array[j] == null)
                    {
                        array[j] = popup;
                        i = j;
                        break;
                    }
                }

                return i;
            }
        }

        /// <summary>
        /// Returns null when no slot holds a popup with this Guid.
        /// </summary>
        public IPopup GetPopupByGUID(Guid guid)
        {
            lock (arrayLock)
            {
                for (var i = 0; i < array.Length; i++)
                {
                    if (array[i] != null)
                    {
                        if (array[i].Guid.CompareTo(guid) == 0)
                        {
                            return array[i];
                        }
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Clears only the first slot whose Guid matches; an unknown Guid changes nothing.
        /// </summary>
        public void RemoveByGUID(Guid guid)
        {
            lock (arrayLock)
            {
                for (int i = 0; i < array.Length; i++)
                {
                    if (array[i] != null)
                    {
                        if (array[i].Guid.CompareTo(guid) == 0)
                        {
                            array[i] = null;
                            break;
                        }
                    }
                }
            }
        }
    }
}
