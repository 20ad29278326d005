// Stand-in for the SocketIO package's SocketIOEvent: an event name and its JSON payload.
namespace SocketIO
{
    public class SocketIOEvent
    {
        public string name { get; }
        public JSONObject data { get; set; }

        public SocketIOEvent(string name, JSONObject data = null)
        {
            this.name = name;
            this.data = data;
        }

        public override string ToString()
        {
            return "[SocketIOEvent: name=" + name + ", data=" + data + "]";
        }
    }
}
