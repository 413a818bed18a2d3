using System.Threading;

namespace MeltaVex.Utils
{
    /// <summary>
    /// Non-blocking "one at a time" flag: only one caller gets TryEnter true until Reset.
    /// </summary>
    public class SingleWatch
    {
        private int busy;

        public static implicit operator SingleWatch(bool busy)
        {
            return new SingleWatch { busy = busy ? 1 : 0 };
        }

        public bool TryEnter
        {
            get { return Interlocked.Exchange(ref busy, 1) == 0; }
        }

        public void Reset()
        {
            Interlocked.Exchange(ref busy, 0);
        }
    }
}
