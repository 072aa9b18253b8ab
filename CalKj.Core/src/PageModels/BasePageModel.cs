/*
 * Common base for the app's FreshMvvm page models. It adds busy and analytics-name properties that
 * notify the view. It splits navigation setup into a synchronous Init that hands its work to an
 * overridable InitAsync, and a ReverseInit that hands its work to ReverseInitAsync. The two
 * WaitForAsync flags decide whether the calling thread blocks until that work ends or carries on
 * while it runs. The analytics name is read from the class attribute during Init and reported to
 * the analytics service each time the view appears. Errors in these steps are logged rather than
 * thrown.
 */
using System;
using System.Threading.Tasks;
using CalKj.Core.Attributes;
using CalKj.Core.Extensions;
using CalKj.Core.Services.Contracts;
using FreshMvvm;

namespace CalKj.Core.PageModels
{
    public class BasePageModel : FreshBasePageModel
    {
        /// <summary>
        /// Starts true, so a page counts as busy from creation until something sets it to false.
        /// </summary>
        private bool isBusy = true;
        public bool IsBusy
        {
            get
            {
                return isBusy;
            }

            set
            {
                if (isBusy == value)
                    return;

                isBusy = value;
                RaisePropertyChanged(nameof(IsBusy));
            }
        }

        private string analyticsViewName;
        public string AnalyticsViewName {
            get {
                return analyticsViewName;
            }

            set {
                if (string.Equals(analyticsViewName, value, StringComparison.Ordinal))
                    return;

                analyticsViewName = value;
                RaisePropertyChanged(nameof(AnalyticsViewName));
            }
        }

        /// <summary>
        /// Init reads this flag, so it must already hold the wanted value before Init is called.
        /// </summary>
        private bool waitForAsyncInit = true;
        public bool WaitForAsyncInit
        {
            get
            {
                return waitForAsyncInit;
            }

            set
            {
                if (waitForAsyncInit == value)
                    return;

                waitForAsyncInit = value;
                RaisePropertyChanged(nameof(WaitForAsyncInit));
            }
        }

        private bool waitForAsyncReverseInit = true;
        public bool WaitForAsyncReverseInit {
            get
            {
                return waitForAsyncReverseInit;
            }

            set
            {
                if (waitForAsyncReverseInit == value)
                    return;

                waitForAsyncReverseInit = value;
                RaisePropertyChanged(nameof(WaitForAsyncReverseInit));
            }
        }

        public override void Init(object initData)
        {
            base.Init(initData);

            try
            {
                // A missing attribute makes the test below null, which is not equal to false, so
                // the name is left unchanged; a ViewName that is null or default is skipped as
                // well.
                var analyticsViewNameAttribute = GetType().GetAttribute<AnalyticsViewNameAttribute>();

                if (analyticsViewNameAttribute?.ViewName.IsNullOrDefault() == false)
                    AnalyticsViewName = analyticsViewNameAttribute.ViewName;

                // InitAsync runs on a thread-pool thread, so an override that touches UI objects
                // cannot assume it is on the main thread.
                var tsk = Task.Run(async () =>
                {
                    await InitAsync(initData);
                });

                // Wait blocks until InitAsync ends and rethrows any failure as an
                // AggregateException, which the catch below logs; on the RunForget path, that
                // catch only sees errors raised before the task is handed off.
                if (WaitForAsyncInit)
                    tsk.Wait();
                else
                    tsk.RunForget();
            }
            catch (Exception ex)
            {
                Logging.LogError(ex);
            }
        }

        public virtual async Task InitAsync(object initData)
        {
            await Task.FromResult(0);
        }

        public override void ReverseInit(object returnedData)
        {
            base.ReverseInit(returnedData);

            try
            {
                var tsk = Task.Run(async () =>
                {
                    await ReverseInitAsync(returnedData);
                });

                if (WaitForAsyncReverseInit)
                    tsk.Wait();
                else
                    tsk.RunForget();
            }
            catch (Exception ex)
            {
                Logging.LogError(ex);
            }
        }

        public virtual async Task ReverseInitAsync(object returnedData)
        {
            await Task.FromResult(0);
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            try
            {
                base.ViewIsAppearing(sender, e);

                // This check runs on every appearance, so returning to the page logs the
                // navigation again; the service is resolved from the container each time.
                if (!AnalyticsViewName.IsNullOrDefault())
                {
                    var service = FreshIOC.Container.Resolve<IAnalyticsService>();
                    service.LogNavigation(AnalyticsViewName);
                }
            }
            catch (Exception ex)
            {
                Logging.LogError(ex);
            }
        }
    }
}
