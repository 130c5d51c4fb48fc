// Stand-in for the phone's network activity indicator: counts the HTTP requests in flight (HttpClient,
// and HttpWebRequest/WebClient which run on it) through the "HttpHandlerDiagnosticListener" events.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace ZallabexDevice
{
    public sealed class HttpMonitor : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        static readonly HttpMonitor instance = new HttpMonitor();
        static int installed;
        static int inFlight;

        public static int InFlight
        {
            get { return Volatile.Read(ref inFlight); }
        }

        public static void Install()
        {
            if (Interlocked.Exchange(ref installed, 1) == 0)
            {
                DiagnosticListener.AllListeners.Subscribe(instance);
            }
        }

        void IObserver<DiagnosticListener>.OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
            {
                listener.Subscribe(this, (name, request, context) => true);
            }
        }

        void IObserver<KeyValuePair<string, object>>.OnNext(KeyValuePair<string, object> value)
        {
            if (value.Key == "System.Net.Http.HttpRequestOut.Start")
            {
                Interlocked.Increment(ref inFlight);
            }
            else if (value.Key == "System.Net.Http.HttpRequestOut.Stop")
            {
                Interlocked.Decrement(ref inFlight);
            }
        }

        void IObserver<DiagnosticListener>.OnCompleted()
        {
        }

        void IObserver<DiagnosticListener>.OnError(Exception error)
        {
        }

        void IObserver<KeyValuePair<string, object>>.OnCompleted()
        {
        }

        void IObserver<KeyValuePair<string, object>>.OnError(Exception error)
        {
        }
    }
}
