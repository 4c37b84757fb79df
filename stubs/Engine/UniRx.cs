// Stand-in for UniRx (hands on to System.Reactive) and for UnityEngine's WWWForm: thread-pool work,
// main-thread delivery through EngineStub.Loop, and HTTP form posts.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using EngineStub;
using Rx = System.Reactive.Linq.Observable;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
    }
}

namespace UniRx
{
    public static class Observable
    {
        /// <summary>Runs f on the thread pool; work in flight until its result has been handed to the subscribers.</summary>
        public static IObservable<T> Start<T>(Func<T> f)
        {
            AsyncSubject<T> subject = new AsyncSubject<T>();
            Loop.BeginWork();
            Scheduler.Default.Schedule(() =>
            {
                try
                {
                    T value;
                    try { value = f(); }
                    catch (Exception ex) { subject.OnError(ex); return; }
                    subject.OnNext(value);
                    subject.OnCompleted();
                }
                finally { Loop.EndWork(); }
            });
            return subject;
        }

        /// <summary>Hands every notification on through EngineStub.Loop.Post (the next frame, main thread).</summary>
        public static IObservable<T> ObserveOnMainThread<T>(this IObservable<T> source)
        {
            return Rx.Create<T>(o => source.Subscribe(
                v => Loop.Post(() => o.OnNext(v)),
                e => Loop.Post(() => o.OnError(e)),
                () => Loop.Post(o.OnCompleted)));
        }
    }

    public static class ObservableWWW
    {
        static readonly HttpClient Client = new HttpClient();

        /// <summary>Posts the form (x-www-form-urlencoded) on subscribe; the body, or the failure, arrives on the main thread.</summary>
        public static IObservable<string> Post(string url, UnityEngine.WWWForm content)
        {
            return Rx.Create<string>(o =>
            {
                Loop.BeginWork();
                Task.Run(async () =>
                {
                    Action deliver;
                    try
                    {
                        HttpResponseMessage resp = await Client.PostAsync(url, new FormUrlEncodedContent(content.fields));
                        string body = await resp.Content.ReadAsStringAsync();
                        if (resp.IsSuccessStatusCode) deliver = () => { o.OnNext(body); o.OnCompleted(); };
                        else
                        {
                            Exception ex = new HttpRequestException((int)resp.StatusCode + " " + resp.ReasonPhrase, null, resp.StatusCode);
                            deliver = () => o.OnError(ex);
                        }
                    }
                    catch (Exception ex) { deliver = () => o.OnError(ex); }
                    Loop.Post(deliver);
                    Loop.EndWork();
                });
                return Disposable.Empty;
            });
        }
    }
}
