/*
 * Keeps a list of the machine's serial ports and their device names, refreshed while the view is
 * loaded. A 500 ms timer polls the port names and only runs the slower WMI device query when that
 * sorted set changes. Each refresh builds a new ComModel from the device names, pulls a COM number
 * out of each, and orders the items numerically. Because ComModel holds a plain List, the view
 * model replaces the whole ComModel so bindings see the change. Loaded must be called for polling
 * to start, and Unloaded stops it.
 */
using CommunityToolkit.Mvvm.ComponentModel;

using System.Text.RegularExpressions;
using System.Management;
using System;
using System.Linq;
using System.Windows;
using System.Collections.Generic;
using System.Timers;
using System.IO.Ports;

namespace SeltaVia.Vm
{
    public partial class ComItem : ObservableObject
    {
        [ObservableProperty]
        private string comNumber;

        [ObservableProperty]
        private string comName;
    };

    public partial class ComModel : ObservableObject
    {
        /// <summary>
        /// A plain List raises no notice when items are added, so new contents reach the view only
        /// when ComTipsVM assigns a whole new ComModel.
        /// </summary>
        [ObservableProperty]
        private List<ComItem> items = new List<ComItem>();

        public ComModel()
        {
           
        }

        public void Add(ComItem item)
        {
            this.Items.Add(item);
        }
    };
    
    

    public partial class ComTipsVM : ObservableObject
    {


        [ObservableProperty]
        private ComModel coms = new ComModel();

        /// <summary>
        /// Port names from the last tick, kept sorted so they can be compared element by element
        /// with the next tick's names.
        /// </summary>
        string[] ports_old;

        Timer _timer;

        /// <summary>
        /// Held by each tick, so a tick that starts while the previous one still queries waits
        /// for it.
        /// </summary>
        readonly System.Threading.Lock tick = new();

        public ComTipsVM()
        {
            // Fills the list once at construction; the timer stays stopped until Loaded starts it.
            UpdataComs();

            _timer = new Timer(500);

            _timer.AutoReset = true;
            _timer.Elapsed += Timer_Elapsed;
        }


        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            using var tickScope = tick.EnterScope();
            string[] ports = SerialPort.GetPortNames();
            if (ports == null)
            {
                ports_old = ports;
                Coms.Items.Clear();
                return;
            }
            // Sorted before comparing, so the same ports reported in another order do not count as
            // a change.
            Array.Sort(ports);
            // The first tick has no earlier names to compare with, so it always runs the device
            // query.
            if (ports_old == null)
            {
                ports_old = ports;
                UpdataComs();
                return;
            }
            
            if (!ports.SequenceEqual(ports_old))
            {
                ports_old = ports;
                UpdataComs();
            }

           
        }

        public void Unloaded(object sender, RoutedEventArgs e)
        {
            _timer.Stop();
        }



        public void Loaded(object sender, RoutedEventArgs e)
        {
            _timer.Start();

        }


        public void UpdataComs()
        {
            ComModel updata_list = new ComModel();
            // The WQL LIKE pattern matches device names containing "(COM" followed by a digit,
            // which is how the device names carry their port.
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("select * from Win32_PnPEntity where Name like '%(COM[0-9999]%'"))
            {
                foreach (ManagementObject obj in searcher.Get())
                {
                    if (obj.Properties["Name"].Value != null)
                    {
                        ComItem comInfo = new ComItem();    //把完整COM信息记录在comInfo中
                        //设备对象记录的名字中保留了COM编号
                        comInfo.ComName = obj.Properties["Name"].Value.ToString();


                        //接下来把comInfo中的COM编号拿出来
                        foreach (Match match in Regex.Matches(comInfo.ComName, @"COM\d{1,4}"))
                        {
                            // If several matches occur, the last one wins; for example "USB Serial
                            // Port (COM12)" gives "COM12".
                            comInfo.ComNumber = match.Value.Trim();
                            
                        }
                        updata_list.Add(comInfo);

                    }
                }
                this.Coms = updata_list;

                Sort(true);
            }



        }



        public void Sort(bool dir)
        {
            ComModel tmp = new ComModel();
            tmp.Items = Coms.Items;
            if (dir)
            {
                // Orders by the number after "COM", so COM2 comes before COM10, where plain string
                // order would put COM10 first.
                tmp.Items = tmp.Items.OrderBy(x => int.Parse(Regex.Match(x.ComNumber, @"\d+").Value)).ToList();
                
            }
            else
            {
                tmp.Items = tmp.Items.OrderByDescending(x => int.Parse(Regex.Match(x.ComNumber, @"\d+").Value)).ToList();
                
            }

            this.Coms = tmp;
        }
    }
}
