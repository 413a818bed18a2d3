using log4net;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace MeltaVex.Mail
{
    /// <summary>
    /// Creates parallel thread to send stored mail
    /// </summary>
    public class AsyncMailer
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(AsyncMailer));

        /// <summary>
        /// Lazy&lt;T&gt; creates the single instance on first use, in a thread-safe way; the
        /// private constructor keeps other code from making a second queue.
        /// </summary>
        private static readonly Lazy<AsyncMailer> lazy = new Lazy<AsyncMailer>(() => new AsyncMailer());

        public static AsyncMailer Instance { get { return lazy.Value; } }

        private ConcurrentBag<MailRequest> Mails;
        private Task sendingTask;

        public static TaskStatus Status
        {
            // Before the first send there is no task, so Created is reported rather than throwing.
            get { if (Instance.sendingTask != null) return Instance.sendingTask.Status; return TaskStatus.Created; }
        }

        private Utils.SingleWatch IsRunning = false;

        private AsyncMailer()
        {
            Mails = new ConcurrentBag<MailRequest>();
        }

        /// <summary>
        /// Stored mails count
        /// </summary>
        /// <returns></returns>
        public static int Count()
        {
            return Instance.Mails.Count;
        }

        /// <summary>
        /// Stores request for sending
        /// </summary>
        /// <param name="request"></param>
        public static void Add(MailRequest request)
        {
            log.Info($"Added mail request with {request.Recipents.Count} recipents");
            Instance.Mails.Add(request);
        }

        /// <summary>
        /// Multiple add wrapper
        /// </summary>
        /// <param name="requests"></param>
        public static void Add(IEnumerable<MailRequest> requests)
        {
            foreach (var request in requests)
                Add(request);
        }

        /// <summary>
        /// Stores and start sending
        /// </summary>
        /// <param name="request"></param>
        public static Task Send(MailRequest request)
        {
            Add(request);
            return Send();
        }

        /// <summary>
        /// Multiple send wrapper
        /// </summary>
        /// <param name="requests"></param>
        public static Task Send(IEnumerable<MailRequest> requests)
        {
            Add(requests);
            return Send();
        }

        /// <summary>
        /// Start sending
        /// </summary>
        public static Task Send()
        {
            // With an empty queue no task is started; a completed task is returned so callers can
            // always await the result.
            if (Instance.Mails.Count > 0)
            {
                return Instance.send();
            }
            return Task.FromResult<int>(0);
        }

        /// <summary>
        /// Creates a new parallel thread and send all requests
        /// </summary>
        private Task send()
        {
            // TryEnter lets only one caller start a sending task. Other callers get the task that
            // is already running, and requests they added are taken by its loop.
            if (IsRunning.TryEnter)
            {
                log.Info("Sending mails");

                sendingTask = new Task(() =>
                {
                    try
                    {
                        using (MailExp mail = MailExp.GetMailExp())
                        {
                            int sent = 0, failed = 0;
                            MailRequest current;
                            // The loop drains the bag until it is empty. ConcurrentBag keeps no order,
                            // so mails may go out in any order.
                            while (Mails.TryTake(out current))
                            {
                                bool success;
                                if (current.HasAttachments)
                                    success = mail.Export(current.Recipents, current.Body, current.Attachments);
                                else
                                    success = mail.Export(current.Recipents, current.Body);

                                current.OnComplete(success);

                                // A failed request that still has retries is put back into the same
                                // bag, so it is tried again within this same pass.
                                if (!success && current.Retries > 0)
                                    Mails.Add(current);

                                if (success) sent++;
                                else failed++;
                            }
                            log.Info($"Completed sending {sent} mails, failed {failed} times");
                        }
                    }
                    finally
                    {
                        // Reset comes after the loop, also when it throws, so a later Send call can
                        // start a new task.
                        IsRunning.Reset();
                    }
                    // A request added after the loop found the bag empty is sent by a new task.
                    if (Mails.Count > 0)
                        send();
                });
                sendingTask.Start();
            }
            else
            {
                log.Debug($"Already sending emails");
            }
            // If the first call to send finds the flag already taken, sendingTask can still be
            // null here; its requests are taken by the task being started.
            return sendingTask ?? Task.FromResult<int>(0);
        }
    }
}
