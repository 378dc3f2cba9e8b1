/*
 * Records and replays command traffic through an XML file in the roaming application-data folder.
 * After Listen, TrackMessage appends each command with its parameters and the milliseconds since
 * the previous one. Save writes that log indented. Play reads the file on a background thread,
 * then feeds each command into Program.inCommands after sleeping its recorded wait, and finally
 * calls Program.CleanUp.
 */
using System;
using System.IO;
using System.Threading;
using System.Xml.Linq;

namespace ElveDex
{
	class MessageBot
	{
        private bool listening = false;

        private string botFile
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "UBot Studio", "message bot.xml");
            }
        }

        private XElement xMessages = new XElement("messages");
        private XDocument xml = new XDocument();

        public DateTime StartTime { get; set; }
        public DateTime LastMessageTime { get; set; }

        public MessageBot()
        {
            StartTime = DateTime.Now;
            // Starting from the construction time means the first recorded wait measures the time
            // since this object was created.
            LastMessageTime = StartTime;
            xml.Add(xMessages);
        }

        public void TrackMessage(ProcessMessaging.Command command)
        {
            if (!listening)
                return;

            XElement xMessage = new XElement("message",new XAttribute("name",command.Name),new XAttribute("wait",TimeSinceLastMessage()));
            foreach (string parameter in command.Parameters)
            {
                xMessage.Add(new XElement("parameter")
                {
                    Value = parameter
                });
            }
            xMessages.Add(xMessage);
        }

        /// <summary>
        /// Resets the reference time on every call, so each wait covers only the gap since the
        /// previous tracked message.
        /// </summary>
        string TimeSinceLastMessage()
        {
            string waitTime = (DateTime.Now - LastMessageTime).TotalMilliseconds.ToString();
            LastMessageTime = DateTime.Now;
            return waitTime;
        }

		string Indent(string text)
		{
			// Prefixes every line with four spaces, so a two-line document "a\nb" becomes "    a\n
			// b".
			return "    " + text.Replace ("\n", "\n    ");
		}

		internal void Play()
		{
			new Thread (new ThreadStart (() => {
				xml = XDocument.Parse(File.ReadAllText(botFile));
				xMessages = xml.Element ("messages");
				foreach (XElement xMessage in xMessages.Elements()) {
					ProcessMessaging.Command cmd = new ProcessMessaging.Command ();
					cmd.Name = xMessage.Attribute ("name").Value;
					foreach (XElement xml_param in xMessage.Elements())
						cmd.Parameters.Add(xml_param.Value);
					// The wait is a fractional millisecond string, and it is truncated: "1523.78"
					// sleeps for 1523 ms.
					Thread.Sleep ((int)double.Parse(xMessage.Attribute ("wait").Value));
					// Keepalive messages still take up their wait time but are never forwarded.
					if (cmd.Name != "keepalive")
						Program.inCommands.Write (cmd);
					Program.RestartStopwatch ();
				}
				Program.CleanUp ();
			})).Start ();
		}

		internal void Listen()
		{
			listening = true;
		}

		internal void Save()
		{
			if (!listening)
				return;
			File.WriteAllText (botFile,Indent(xml.ToString()));
		}
	}
}
