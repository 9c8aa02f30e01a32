/*
 * Queues DataPacket items between threads. Enqueue adds an item under a lock and sets a
 * manual-reset event. Dequeue takes an item at once if one is waiting; otherwise it waits up to
 * timeout milliseconds for the event and tries once more.
 */
namespace FrescoService.Legacy
{
    using System.Collections.Generic;
    using System.Threading;

    public class PacketQueue
    {
        private readonly Queue<DataPacket> _queue;
        private readonly ManualResetEvent _event;

        public PacketQueue()
        {
            _queue = new Queue<DataPacket>();
            _event = new ManualResetEvent(false);
        }

        public void Enqueue(DataPacket packet)
        {
            lock (this)
            {
                _queue.Enqueue(packet);
            }
            _event.Set();
        }

        public bool Dequeue(int timeout, ref DataPacket packet)
        {
            bool retval = false;
            lock (this)
            {
                if (_queue.Count > 0)
                {
                    packet = _queue.Dequeue();
                    // The event is reset after each take, but remaining items are still taken on
                    // later calls because the count is checked before any wait.
                    this._event.Reset();
                    retval = true;
                }

            }

            if (retval == false)
            {
                // Returns false on timeout or if another caller took the item first; packet is
                // left unchanged whenever the result is false.
                if (_event.WaitOne(timeout))
                {
                    lock (this)
                    {
                        if (_queue.Count > 0)
                        {
                            packet = _queue.Dequeue();
                            retval = true;
                        }
                        this._event.Reset();
                    }
                }
            }

            return retval;
        }

        public void Clear()
        {
            lock (this)
            {
                this._queue.Clear();
            }
            this._event.Reset();
        }
    }
}
