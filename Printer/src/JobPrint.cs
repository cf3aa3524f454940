/*
 * Queues print jobs per printer and runs one worker thread per printer identity, which takes jobs
 * one at a time and prints them through the printer object Factory returns. A printer id is mapped
 * once to its printer's Identity in hbPrintIdentity, and queues and threads are keyed by that
 * identity, so ids whose printers share an identity share one queue and one worker. A job that
 * fails on its first attempt goes to errorQueue. A single retry thread works through that list
 * every 10 seconds until each job succeeds or has been retried 101 times. AddJob has to run for an
 * id before DequeueJob or RunPrinterThread can look that id up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Threading;
using Printer.Objects;
using System.Diagnostics;
using Printer.Printer.Sqlite;
namespace Printer
{
    public class JobPrint
    {
        private static JobPrint singleInstance;
        /// <summary>
        /// Creates the shared instance on the first call; later calls return that same instance.
        /// </summary>
        public static JobPrint GetSingleInstance()
        {
            if (singleInstance == null)
            {
                singleInstance = new JobPrint();
            }
            return singleInstance;
        }

        /// <summary>
        /// Maps a printer identity to the Queue of PrintObjects waiting for it; each Queue is also
        /// the lock for its own enqueue and dequeue.
        /// </summary>
        private Hashtable hbQueue = new Hashtable();
        /// <summary>
        /// Maps a printer identity to its worker Thread, whose Name is that identity; entries are
        /// never removed.
        /// </summary>
        private Hashtable hbThread = new Hashtable();
        /// <summary>
        /// Jobs that failed on their first attempt; the list object is also the lock that guards
        /// starting and ending the retry thread.
        /// </summary>
        private List<ErrorJob> errorQueue = new List<ErrorJob>();

        /// <summary>
        /// Maps each printer id passed to AddJob to its printer's Identity, captured on the id's
        /// first job and never refreshed; the key strings are also the locks that workers and
        /// WaitUntilSent share.
        /// </summary>
        private Hashtable hbPrintIdentity = new Hashtable();

        public void AddJob(string printerId, Printer.PrintObject printObject)
        {
            if (!hbPrintIdentity.ContainsKey(printerId))
            {
                hbPrintIdentity.Add(printerId, Factory.GetPrint(printerId).Identity);
            }
            RunPrinterThread(printerId); //顺便将线程运行起来，它不会影响本次任务添加队列
            Queue printerJobQueue = null;
            if (!hbQueue.ContainsKey(hbPrintIdentity[printerId]))
            {
                hbQueue[hbPrintIdentity[printerId]] = new Queue();
            }
            printerJobQueue = (Queue)hbQueue[hbPrintIdentity[printerId]];
            // DequeueJob locks the same Queue, so the worker never dequeues while a job is being
            // added.
            Monitor.Enter(printerJobQueue);

            try
            {
                printerJobQueue.Enqueue(printObject);
            }
            catch (Exception)
            {

            }

            Monitor.Exit(printerJobQueue);
            
        }
        public Printer.PrintObject DequeueJob(string printerId)
        {
            Queue printerJobQueue=(Queue)hbQueue[hbPrintIdentity[printerId]];
            // The queue is null until AddJob creates it, so a worker started just before that step
            // gets null and tries again on its next poll.
            if (printerJobQueue != null)
            {
                try
                {
                    Monitor.Enter(printerJobQueue);

                    Printer.PrintObject printObject = null;
                    try
                    {
                        // Dequeue throws on an empty queue; the catch turns that into a null
                        // result, which is how an idle worker learns there is nothing to print.
                        printObject = (Printer.PrintObject)printerJobQueue.Dequeue();
                    }
                    catch (Exception)
                    {

                    }
                    Monitor.Exit(printerJobQueue);

                    return printObject;
                }
                catch (Exception)
                {
                    return null;
                }
            }
            return null;
        }
        public void RunPrinterThread(string printerId)
        {
            Thread thread = null;
            
            // One Thread per identity is created here on first use and named after the identity,
            // so ThreadRunFunction can find its printer again.
            if (!hbThread.Contains(hbPrintIdentity[printerId]))
            {
                thread =  new Thread(new ThreadStart(ThreadRunFunction));
                thread.Name = hbPrintIdentity[printerId].ToString();
                hbThread[hbPrintIdentity[printerId]] = thread;
            }
            thread = (Thread)hbThread[hbPrintIdentity[printerId]];

            lock (thread)
            {
                // A new thread is Unstarted and gets started; once its loop runs it is sleeping,
                // waiting on a lock or running, so later calls leave it alone.
                if (thread.ThreadState != System.Threading.ThreadState.Running && thread.ThreadState != System.Threading.ThreadState.Suspended && thread.ThreadState != System.Threading.ThreadState.WaitSleepJoin)
                {
                    thread.Start();
                }
            }
        }

        /// <summary>
        /// Returns once every printer queue is empty and no worker is inside a job; failed jobs
        /// stay on the retry list.
        /// </summary>
        public void WaitUntilSent()
        {
            bool busy = true;
            while (busy)
            {
                busy = false;
                foreach (DictionaryEntry entry in hbPrintIdentity)
                {
                    // GetPrinterIdByIdentify hands each worker this very key string, so locking it
                    // waits until that worker has finished the job it is executing; an empty queue
                    // alone would miss a job that is already dequeued.
                    lock (entry.Key)
                    {
                        busy |= ((Queue)hbQueue[entry.Value]).Count > 0;
                    }
                }
                if (busy)
                {
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// Null while no retry thread exists; the retry thread clears it before ending, so the next
        /// RunErrorRetryThread call builds a new one.
        /// </summary>
        private Thread errorThread;
        /// <summary>
        /// Creates and starts the retry thread under the retry list's lock, so that workers failing
        /// at the same time start only one, and none while the old one is ending.
        /// </summary>
        public void RunErrorRetryThread()
        {
            lock (errorQueue)
            {
                if (errorThread == null)
                {
                    errorThread = new Thread(new ThreadStart(ThreadRunFunctionErrorRetry));
                    errorThread.Name = "ERROR RETRY THREAD !!!!!!";
                }

                if (errorThread.ThreadState != System.Threading.ThreadState.Running && errorThread.ThreadState != System.Threading.ThreadState.Suspended && errorThread.ThreadState != System.Threading.ThreadState.WaitSleepJoin)
                {
                    errorThread.Start();
                }
            }
        }

        /// <summary>
        /// Reverse lookup by linear scan. If several ids share the identity, the one returned
        /// depends on Hashtable order, and an unknown identity gives an empty string.
        /// </summary>
        public string GetPrinterIdByIdentify(string identity)
        {
            foreach(DictionaryEntry entry in hbPrintIdentity)
            {
                string key = entry.Key.ToString();
                if (identity == entry.Value.ToString())
                {
                    return key;
                }
            }
            return "";
        }

        private void ThreadRunFunction()
        {
            // RunPrinterThread set the thread's Name to its identity, so each worker serves the
            // queue of that identity.
            string identity = Thread.CurrentThread.Name;

            string printerId = GetPrinterIdByIdentify(identity);

            
            while (true)
            {
                // Holding the id's key string while dequeuing and printing lets WaitUntilSent wait
                // for a job in progress.
                lock (printerId)
                {
                    Printer.PrintObject obj = DequeueJob(printerId);
                    if (obj != null)
                    {
                        ExecuteJob(printerId, obj);
                    }

                    Trace.WriteLine("222222222222222222=" + (obj == null ? "null" : " okok "));
                }
                // Each pass ends with a 400 ms pause, so 5 queued jobs need about 2 s on top of
                // print time.
                Thread.Sleep(400);
            }
        }

        private void ThreadRunFunctionErrorRetry()
        {
            int emptyCount = 0;
            while (true)
            {

                int pendingCount = 0;
                Monitor.Enter(errorQueue);
                // Only the count and single elements are read under the lock; printing runs
                // outside it, so workers can add failures meanwhile. Failures added past the
                // snapshot wait for the next pass unless a removal refreshes pendingCount.
                pendingCount = errorQueue.Count;
                Monitor.Exit(errorQueue);

                if (pendingCount > 0)
                {
                    emptyCount = 0;
                }
                else
                {
                    emptyCount++;
                }

                // pendingCount is a snapshot. After a removal, i steps back and pendingCount is
                // refreshed, so the next entry, now at index i, is not skipped.
                for (int i = 0; i < pendingCount; i++)
                {
                    Monitor.Enter(errorQueue);
                    ErrorJob job = errorQueue[i];
                    Monitor.Exit(errorQueue);


                    // Passing false keeps a failed retry from being appended to errorQueue again;
                    // the job stays at index i instead.
                    bool ok = ExecuteJob(job.PrinterId, job.PrintObject, false);
                    job.RetryCount++;

                    // A job is dropped after its 101st failed retry, which is 101 passes of at
                    // least 10 s each, so roughly 17 minutes after its first failure.
                    if (ok || job.RetryCount > 100)
                    {
                        Monitor.Enter(errorQueue);
                        errorQueue.Remove(errorQueue[i]);
                        i--;
                        pendingCount = errorQueue.Count;
                        Monitor.Exit(errorQueue);
                    }
                }

                Thread.Sleep(10000);

                // After 12 passes in a row with an empty list (about 120 s) the thread ends, unless a
                // job failed during the last sleep. Clearing errorThread under the list's lock lets
                // the next failure start a new one.
                if (emptyCount >= 12)
                {
                    lock (errorQueue)
                    {
                        if (errorQueue.Count == 0)
                        {
                            errorThread = null;
                            Thread.CurrentThread.Abort();
                        }
                    }
                }
            }
        }

        private bool ExecuteJob(string printerId, Printer.PrintObject printObject)
        {
            return ExecuteJob(printerId, printObject, true);
        }

        /// <summary>
        /// A job of any type not listed leaves success true and counts as printed. The printer is
        /// looked up through Factory on every call. An exception from the lookup or from data of
        /// the wrong type fails the job like a printer error, so the calling thread lives on.
        /// </summary>
        private bool ExecuteJob(string printerId, Printer.PrintObject printObject, bool ifErrorRetry)
        {
            bool success = true;

            try
            {
                if (printObject.Type == Printer.PrintType.BARCODE)
                {
                    success = Factory.GetPrint(printerId).PrintCodebar((CookBar)printObject.Data);
                }
                else if (printObject.Type == Printer.PrintType.BILLLIST)
                {
                    success = Factory.GetPrint(printerId).PrintBillList((BillList)printObject.Data);
                }
                else if (printObject.Type == Printer.PrintType.BILL)
                {
                    success = Factory.GetPrint(printerId).PrintBill((Bill)printObject.Data);
                }
                else if (printObject.Type == Printer.PrintType.BILLORDER)
                {
                    success = Factory.GetPrint(printerId).PrintOrder((BillOrder)printObject.Data);
                }
            }
            catch (Exception)
            {
                success = false;
            }

            if (!success)
            {
                // Only first attempts queue a failure; retry calls pass false and leave the job's
                // place and count to the retry thread.
                if (ifErrorRetry)
                {
                    ErrorJob errorJob = new ErrorJob(printerId,printObject);
                    Monitor.Enter(errorQueue);
                    errorQueue.Add(errorJob);
                    Monitor.Exit(errorQueue);

                    // This runs after the list lock is released; RunErrorRetryThread takes the
                    // same lock again to check or start the retry thread.
                    RunErrorRetryThread();
                }
                
            }

            return success;
        }
    }

    /// <summary>
    /// Pairs a failed job with its printer id and the number of retries made so far; RetryCount
    /// starts at 0 and the retry thread adds one after each attempt.
    /// </summary>
    public class ErrorJob
    {
        private int retryCount=0;

        public int RetryCount
        {
            get { return retryCount; }
            set { retryCount = value; }
        }

        public string PrinterId
        {
            get { return printerId; }
            set { printerId = value; }
        }
        private string printerId="";
        private Printer.PrintObject printObject=null;

        public Printer.PrintObject PrintObject
        {
            get { return printObject; }
            set { printObject = value; }
        }

        public ErrorJob(string printerId, Printer.PrintObject printObject)
        {
            this.printerId = printerId;
            this.printObject = printObject;
        }
    }
}
