/*
 * Lets .NET code receive IMAPI2 data-writer progress events through a COM connection point. The
 * provider finds the DDiscFormat2DataEvents connection point on the object it is given. It wraps
 * each handler added to Update in a sink helper, advises it, and keeps it in a table keyed by the
 * delegate so removal can unadvise it by cookie. Cleanup, from Dispose or the finalizer, unadvises
 * each remaining sink and releases the connection point.
 */
using System;
using System.Collections.Generic;
using IMAPI2;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Diagnostics;
using System.Threading;
using System.Collections;
using System.Windows.Forms;

namespace IMAPI2.Interop
{
    /// <summary>
    /// Snapshot of one progress report. The numeric fields mirror IDiscFormat2DataEventArgs values
    /// of the same names, and the consumer fills statusMessage and task itself.
    /// </summary>
    public class BurnData
    {
        public string uniqueRecorderId;
        public string statusMessage;
        public BURN_MEDIA_TASK task;
        public Int64 elapsedTime;
        public Int64 remainingTime;
        public Int64 totalTime;
        public IMAPI_FORMAT2_DATA_WRITE_ACTION currentAction;
        public Int64 startLba;
        public Int64 sectorCount;
        public Int64 lastReadLba;
        public Int64 lastWrittenLba;
        public Int64 totalSystemBuffer;
        public Int64 usedSystemBuffer;
        public Int64 freeSystemBuffer;
    }

    /// <summary>
    /// The object passed to the constructor must implement IConnectionPointContainer; otherwise the
    /// "as" cast yields null and FindConnectionPoint throws NullReferenceException.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    internal sealed class DiscFormat2Data_EventProvider : DiscFormat2Data_Event, IDisposable
    {

        private IConnectionPoint m_connectionPoint;
        /// <summary>
        /// Maps each handler delegate to its sink helper; Hashtable.Add throws ArgumentException if
        /// the same delegate is added twice.
        /// </summary>
        private Hashtable m_aEventSinkHelpers = new Hashtable();

        public DiscFormat2Data_EventProvider(object pointContainer)
        {
            lock (this)
            {
                Guid interfaceID = typeof(DDiscFormat2DataEvents).GUID;
                IConnectionPointContainer cpc = pointContainer as IConnectionPointContainer;
                cpc.FindConnectionPoint(ref interfaceID, out m_connectionPoint);
            }
        }

        public event DiscFormat2Data_EventHandler Update
        {
            // Advise runs first to get the cookie. If storing then fails on a duplicate delegate,
            // the new advise is undone before rethrowing, so no orphaned sink stays connected.
            add
            {
                lock (this)
                {
                    DiscFormat2Data_SinkHelper dsh = new DiscFormat2Data_SinkHelper(value);
                    int cookie;
                    m_connectionPoint.Advise(dsh, out cookie);
                    dsh.Cookie = cookie;
                    try
                    {
                        m_aEventSinkHelpers.Add(dsh.UpdateDelegate, dsh);
                    }
                    catch (ArgumentException)
                    {
                        m_connectionPoint.Unadvise(cookie);
                        throw;
                    }
                }
            }
            // A delegate that was never added is ignored.
            remove
            {
                lock (this)
                {
                    DiscFormat2Data_SinkHelper dsh = m_aEventSinkHelpers[value] as DiscFormat2Data_SinkHelper;
                    if (dsh != null)
                    {
                        m_connectionPoint.Unadvise(dsh.Cookie);
                        m_aEventSinkHelpers.Remove(dsh.UpdateDelegate);
                    }
                }
            }
        }

        ~DiscFormat2Data_EventProvider()
        {
            Cleanup();
        }

        public void Dispose()
        {
            Cleanup();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only SynchronizationLockException is caught; any other exception from Unadvise or the
        /// release reaches the caller, with some sinks possibly still advised.
        /// </summary>
        private void Cleanup()
        {
            lock (this)
            {
                try
                {
                    foreach (DiscFormat2Data_SinkHelper dsh in m_aEventSinkHelpers.Values)
                    {
                        m_connectionPoint.Unadvise(dsh.Cookie);
                    }
                    m_aEventSinkHelpers.Clear();
                    Marshal.ReleaseComObject(m_connectionPoint);
                }
                catch (SynchronizationLockException)
                {
                    return;
                }
            }
        }
    }

    /// <summary>
    /// COM calls Update on this object, which forwards each event to the wrapped delegate.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None),
    TypeLibType(TypeLibTypeFlags.FHidden)]
    public sealed class DiscFormat2Data_SinkHelper : DDiscFormat2DataEvents
    {

        int m_dwCookie;
        private DiscFormat2Data_EventHandler m_UpdateDelegate;


        internal DiscFormat2Data_SinkHelper(DiscFormat2Data_EventHandler eventHandler)
        {
            // A null handler is rejected here, so Update can call the delegate without a null
            // check.
            if (eventHandler == null)
            {
                throw new ArgumentNullException("Delegate (callback function) cannot be null");
            }
            m_dwCookie = 0;
            m_UpdateDelegate = eventHandler;
        }

        public void Update(object sender, object args)
        {
            m_UpdateDelegate(sender, args);
        }

        /// <summary>
        /// Zero until the provider stores the cookie returned by Advise; Unadvise needs that value.
        /// </summary>
        public int Cookie
        {
            get
            {
                return m_dwCookie;
            }
            set
            {
                m_dwCookie = value;
            }
        }

        public DiscFormat2Data_EventHandler UpdateDelegate
        {
            get
            {
                return m_UpdateDelegate;
            }
            set
            {
                m_UpdateDelegate = value;
            }
        }
    }
}
