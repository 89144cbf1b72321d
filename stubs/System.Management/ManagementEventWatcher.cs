// Stand-in for WMI event notification (System.Management.ManagementEventWatcher, WqlEventQuery,
// EventArrivedEventArgs): a background thread reads the devices file (see DevicesFile.cs) at the
// query's WITHIN interval and raises __InstanceCreationEvent / __InstanceDeletionEvent for each device
// that appeared in / left the file, with a Win32_USBControllerDevice as TargetInstance (the class
// that JalteNor's query "TargetInstance isa 'Win32_USBControllerDevice'" names).
using System.Collections.Generic;
using System.Threading;

namespace System.Management
{
    public class WqlEventQuery
    {
        public WqlEventQuery(string eventClassName, TimeSpan withinInterval, string condition)
        {
            EventClassName = eventClassName;
            WithinInterval = withinInterval;
        }

        public string EventClassName { get; }
        public TimeSpan WithinInterval { get; }
    }

    public delegate void EventArrivedEventHandler(object sender, EventArrivedEventArgs e);

    public class EventArrivedEventArgs : EventArgs
    {
        internal EventArrivedEventArgs(ManagementBaseObject newEvent)
        {
            NewEvent = newEvent;
        }

        public ManagementBaseObject NewEvent { get; }
    }

    public class ManagementEventWatcher
    {
        private readonly WqlEventQuery query;
        private Thread thread;
        private ManualResetEvent stopping;

        public ManagementEventWatcher(WqlEventQuery query)
        {
            this.query = query;
        }

        public event EventArrivedEventHandler EventArrived;

        public void Start()
        {
            stopping = new ManualResetEvent(false);
            thread = new Thread(Watch) { IsBackground = true, Name = "ManagementEventWatcher" };
            thread.Start();
        }

        public void Stop()
        {
            stopping.Set();
            thread.Join();
        }

        private void Watch()
        {
            bool creation = query.EventClassName == "__InstanceCreationEvent";
            List<string> before = DevicesFile.ReadDeviceIds();
            while (!stopping.WaitOne(query.WithinInterval))
            {
                List<string> now;
                try
                {
                    now = DevicesFile.ReadDeviceIds();
                }
                catch (Exception)
                {
                    continue; // the file is being written; read it again next time
                }
                foreach (string id in creation ? Except(now, before) : Except(before, now))
                    Raise(id);
                before = now;
            }
        }

        private static List<string> Except(List<string> a, List<string> b)
        {
            var rest = new List<string>(b);
            var result = new List<string>();
            foreach (string id in a)
            {
                if (!rest.Remove(id))
                    result.Add(id);
            }
            return result;
        }

        private void Raise(string pnpDeviceId)
        {
            string machine = Environment.MachineName;
            var target = new ManagementBaseObject("Win32_USBControllerDevice", new Dictionary<string, object>
            {
                { "Antecedent", $@"\\{machine}\root\cimv2:Win32_USBController.DeviceID=""PCI\\SOFTUSB\\0""" },
                { "Dependent", $@"\\{machine}\root\cimv2:Win32_PnPEntity.DeviceID=""{pnpDeviceId.Replace(@"\", @"\\")}""" },
            });
            var newEvent = new ManagementBaseObject(query.EventClassName, new Dictionary<string, object>
            {
                { "TargetInstance", target },
            });
            try
            {
                EventArrived?.Invoke(this, new EventArrivedEventArgs(newEvent));
            }
            catch (Exception)
            {
                // as WMI does, a handler's exception is dropped and the watcher goes on
            }
        }
    }
}
