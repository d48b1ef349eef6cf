namespace branolix.m.Applications
{
    using branolix.m.AppLoader;
    using branolix.m.Common;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    public class BackgroundService
    {
        private TimerCallback updateServiceCallback;
        private IEnumerable<Proxy> appList;
        public SafeList<BackgroundTask> runningTasks;
        private Thread guiThread;
        private bool isRunning;

        public BackgroundService(IEnumerable<Proxy> loadedApps, Thread guiThread = null) {
            this.updateServiceCallback = new TimerCallback(this.UpdateApps);
            this.runningTasks = new SafeList<BackgroundTask>();
            this.appList = loadedApps;
            this.IsRunning = false;
            this.guiThread = guiThread;
        }

        public bool IsRunning { get => isRunning; set => isRunning = value; }

        private void UpdateApps(object state) {
            var app = state as Proxy;
            this.RunBackgroundTask(app.BackgroundService, app.GUID, app.BackgroundServiceCancellationToken, app);
        }

        public void RunBackgroundTask(Action action, string GUID, CancellationToken token, Proxy app) {
            BackgroundTask task;
            try {
                task = new BackgroundTask();
                task.Action = action;
                task.GUID = GUID;

                BackgroundTask dup = null;
                foreach (var t in this.runningTasks) {
                    if ((t.Action != null) && (t.Action.Method == task.Action.Method) && (t.GUID == task.GUID)) {
                        dup = t;
                        break;
                    }
                }

                if (dup == null) {
                    this.runningTasks.Add(task);
                    task.Task = Task.Factory.StartNew(delegate (object state)
                    {
                        try
                        {
                            task.Action();
                            token.ThrowIfCancellationRequested();
                        }
                        catch (OperationCanceledException) { }
                        finally
                        {
                            // always remove the task from list, better put cleanup code here.
                            foreach (var t in this.runningTasks)
                            {
                                if (t == task)
                                {
                                    this.runningTasks.Remove(t);
                                    break;
                                }
                            }
                            // A task the app's cancellation stopped hands over to the app's callback.
                            if (app != null)
                                if (token.IsCancellationRequested && app.BackgroundServiceCancelDelegate != null)
                                {
                                    app.BackgroundServiceCancelDelegate();
                                }
                        }
                    }, task.GUID, token);
                }
            }
            catch { }
        }

        public void RunBackgroundTask(Action<object> action, object args, string GUID) {
            BackgroundTask task;
            try {
                task = new BackgroundTask();
                task.Action2 = action;
                task.Task = new Task(task.Action2, args);
                task.GUID = GUID;

                var TaskFinisher = task.Task.ContinueWith(state =>
                {
                    //Removing Task AFTER Completion
                    lock (this.runningTasks)
                    {
                        foreach (var t in this.runningTasks)
                        {
                            if (t.Task == state)
                            {
                                this.runningTasks.Remove(t);
                                break;
                            }
                        }
                    }
                });

                BackgroundTask dup = null;
                foreach(var t in this.runningTasks) {
                    if ((t.Action2 != null) && (t.Action2.Method == task.Action2.Method) && (t.GUID == task.GUID)) {
                        dup = t;
                        break;
                    }
                }
                if (dup == null) {
                    task.Task.Start();
                    this.runningTasks.Add(task);
                }
            }
            catch { }
        }

        public class BackgroundTask
        {
            private string guid;

            private Task task;

            private Action action;

            private Action<object> action2;

            public string GUID { get => guid; set => guid = value; }

            public Task Task { get => task; set => task = value; }

            public Action Action { get => action; set => action = value; }

            public Action<object> Action2 { get => action2; set => action2 = value; }
        }

        private void StartServiceCore() {
            Parallel.ForEach(this.appList, (app) =>
            {
                if(app.BackgroundTimer == null)
                    app.BackgroundTimer = new Timer(this.updateServiceCallback, app, -1, -1);
            });
        }

        public void StartService() {
            this.StartServiceCore();

            Parallel.ForEach(this.appList, (app) => 
            {
                if (app.BackgroundServicePeriod > 0)
                    app.BackgroundTimer.Change(0, app.BackgroundServicePeriod);
            });

            this.IsRunning = true;
        }

        public void StopService() {
            Parallel.ForEach(this.appList, (app) => 
            {
                app.BackgroundTimer.Change(-1, -1);
            });

            this.IsRunning = false;
        }

        public void UpdateService(Proxy app) {
            if (!this.IsRunning)
            {
                return;
            }
            
            if(app.BackgroundTimer == null)
                this.StartServiceCore();
            
            if (app.BackgroundServicePeriod > 0) {
                app.BackgroundTimer.Change(0, app.BackgroundServicePeriod);
            }
            else {
                app.BackgroundTimer.Change(-1, -1);
            }
        }
    }
}
