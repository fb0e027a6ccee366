/*
 * Checks the Android bridge that the test host provides: the current activity's intent data, its
 * cache directory, actions run on the UI thread, toasts, and a service connection. Binding
 * succeeds only after a service is registered for the action and package, and unbinding is
 * harmless when nothing is bound.
 */
using System.IO;
using android.app;
using android.content;
using android.os;
using android.widget;
using UnityEngine;
using Xunit;

public class AndroidBridgeTests : TestHost
{
    [Fact]
    public void Activity_WrapsTheCurrentActivity_RunsUiActions_AndShowsToasts()
    {
        Host.LaunchIntentData = "failyrider://vehicle/2";
        bool ran = false;

        // The action has run by the following asserts without a host step.
        Activity.current.runOnUiThread(() => ran = true);
        Toast.showText("Saved");

        Assert.Equal("failyrider://vehicle/2", Activity.current.getIntent().Call<string>("getDataString"));
        Assert.Equal(Path.GetFullPath(Application.temporaryCachePath), Activity.current.getCacheDir());
        Assert.True(ran);
        Assert.Equal("Saved", AndroidBridge.lastToast);
    }

    [Fact]
    public void ServiceConnection_BindsOnlyWhenAServiceAnswers_AndUnbindsOnlyWhenBound()
    {
        AndroidJavaObject activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
        var connection = new ServiceConnection();
        IBinder binder = null;
        connection.onConnected += b => binder = b;

        // Nothing is registered for this action and package yet, so binding fails.
        Assert.False(connection.Bind(activity, "com.test.BIND", "com.test"));
        connection.Unbind(activity);    // Android throws when unbinding a connection that is not bound

        AndroidBridge.RegisterService("com.test.BIND", "com.test");
        Assert.True(connection.Bind(activity, "com.test.BIND", "com.test"));
        // After one host step the connection has been delivered and onConnected has set binder.
        Host.Step();
        Assert.NotNull(binder);
        connection.Unbind(activity);
        // A second Unbind on a connection no longer bound must not throw, and the bridge must hold
        // no bound connections afterwards.
        connection.Unbind(activity);
        Assert.Empty(AndroidBridge.boundConnections);
    }
}
