// Stand-in for WMI event notification (System.Management.ManagementEventWatcher, WqlEventQuery,
// EventArrivedEventArgs): a background thread reads the devices file (see DevicesFile.cs) at the
// query's WITHIN interval and raises __InstanceCreationEvent / __InstanceDeletionEvent for each device
// that appeared in / left the file, with a TargetInstance of the class the condition names
// ("TargetInstance isa 'Win32_USBControllerDevice'" or 'Win32_PnPEntity').
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;

namespace System.Management
{
    public class WqlEventQuery
    {
        public WqlEventQuery(string eventClassName, TimeSpan withinInterval, string condition)
        {
            EventClassName = eventClassName;
            WithinInterval = withinInterval;
            Condition = condition;
        }

        public string EventClassName { get; }
        public TimeSpan WithinInterval { get; }
        public string Condition { get; }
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

    public class ManagementEventWatcher : IDisposable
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
            if (thread != null)
                return;
            stopping = new ManualResetEvent(false);
            thread = new Thread(Watch) { IsBackground = true, Name = "ManagementEventWatcher" };
            thread.Start(stopping);
        }

        public void Stop()
        {
            if (thread == null)
                return;
            stopping.Set();
            if (thread != Thread.CurrentThread)
                thread.Join();
            thread = null;
        }

        public void Dispose()
        {
            Stop();
        }

        private void Watch(object state)
        {
            var stop = (ManualResetEvent)state;
            TimeSpan interval = query.WithinInterval > TimeSpan.Zero ? query.WithinInterval : TimeSpan.FromSeconds(1);
            bool creation = string.Equals(query.EventClassName, "__InstanceCreationEvent", StringComparison.OrdinalIgnoreCase);
            bool deletion = string.Equals(query.EventClassName, "__InstanceDeletionEvent", StringComparison.OrdinalIgnoreCase);
            Match isa = Regex.Match(query.Condition ?? "", @"isa\s+'(\w+)'", RegexOptions.IgnoreCase);
            string targetClass = isa.Success ? isa.Groups[1].Value : "Win32_USBControllerDevice";

            List<string> before = DevicesFile.ReadDeviceIds();
            while (!stop.WaitOne(interval))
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
                if (creation)
                {
                    foreach (string id in Except(now, before))
                        Raise("__InstanceCreationEvent", targetClass, id);
                }
                if (deletion)
                {
                    foreach (string id in Except(before, now))
                        Raise("__InstanceDeletionEvent", targetClass, id);
                }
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

        private void Raise(string eventClass, string targetClass, string pnpDeviceId)
        {
            ManagementBaseObject target;
            if (string.Equals(targetClass, "Win32_PnPEntity", StringComparison.OrdinalIgnoreCase))
            {
                target = ManagementBaseObject.PnPEntity(pnpDeviceId);
            }
            else
            {
                string machine = Environment.MachineName;
                target = new ManagementBaseObject("Win32_USBControllerDevice", new Dictionary<string, object>
                {
                    { "Antecedent", $@"\\{machine}\root\cimv2:Win32_USBController.DeviceID=""PCI\\SOFTUSB\\0""" },
                    { "Dependent", $@"\\{machine}\root\cimv2:Win32_PnPEntity.DeviceID=""{pnpDeviceId.Replace(@"\", @"\\")}""" },
                });
            }
            var newEvent = new ManagementBaseObject(eventClass, new Dictionary<string, object>
            {
                { "TargetInstance", target },
            });
            var args = new EventArrivedEventArgs(newEvent);
            foreach (Delegate handler in EventArrived?.GetInvocationList() ?? new Delegate[0])
            {
                try
                {
                    ((EventArrivedEventHandler)handler)(this, args);
                }
                catch (Exception)
                {
                    // as WMI does, a handler's exception is dropped and the watcher goes on
                }
            }
        }
    }
}
