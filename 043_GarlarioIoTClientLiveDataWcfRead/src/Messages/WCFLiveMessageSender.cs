/*
 * Runs a background loop that delivers queued live messages one at a time, in enqueue order, on
 * one task started in the constructor. EnqueueMessage only adds to a concurrent queue, so callers
 * on any thread return at once. The loop polls the queue and sleeps 100 ms whenever it is empty.
 * Dispose cancels the loop and waits up to two seconds for it to stop.
 */
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace Garlario.IoT.Client.LiveData.WcfReader.Messages
{
    internal class WCFLiveMessageSender : IWCFLiveMessageSender
    {
        private readonly ConcurrentQueue<IWCFLiveMessage> _messageQueue;

        private readonly Task _readingTask;
        private readonly CancellationTokenSource _cancellationTokenSource;
        private bool _alreadyDisposed;

        public WCFLiveMessageSender()
        {
            _messageQueue = new ConcurrentQueue<IWCFLiveMessage>();

            _cancellationTokenSource = new CancellationTokenSource();
            _readingTask = DequeueAndSentMessage(_cancellationTokenSource.Token);
        }

        public void EnqueueMessage(IWCFLiveMessage wcfLiveMessage)
        {
            _messageQueue.Enqueue(wcfLiveMessage);
        }

        private Task DequeueAndSentMessage(CancellationToken token)
        {
            TaskFactory taskFactory = new TaskFactory();
            var task = taskFactory.StartNew(() =>
            {
                // Cancellation is checked only between messages, so a Send already in progress
                // runs to its end. An exception from Send ends this task, because nothing here
                // catches it.
                while (token.IsCancellationRequested == false)
                {
                    if (_messageQueue.TryDequeue(out var message))
                    {
                        message.Send();
                    }
                    else
                    {
                        Thread.Sleep(100);
                    }
                }
            });

            return task;
        }

        public void Dispose()
        {
            if (_alreadyDisposed)
            {
                return;
            }

            _alreadyDisposed = true;

            _cancellationTokenSource.Cancel();

            // The task is disposed only if it stopped within 2000 ms. Messages still in the queue
            // at cancellation are never sent.
            if (_readingTask.Wait(2000))
            {
                _readingTask.Dispose();
            }
            _cancellationTokenSource?.Dispose();
        }
    }
}
