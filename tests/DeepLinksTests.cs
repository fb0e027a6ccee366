/*
 * Registers one "testlink" handler in the static constructor and records each call as a string.
 * The tests then check how DeepLinks dispatches. A launch link reaches its handler once, the same
 * intent is skipped after a resume, and a new intent is only read after ResumeApplication. A link
 * with another scheme is ignored, and a malformed query gives no arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class DeepLinksTests : TestHost, IDisposable
{
    /// <summary>
    /// The list is static because the handler is registered only once, so each test's constructor
    /// clears it.
    /// </summary>
    static readonly List<string> calls = new List<string>();

    static DeepLinksTests()
    {
        DeepLinks.RegisterDeeplinkHandler("testlink", (path, args) =>
            calls.Add(args == null ? path : path + "?" + string.Join("&", args.Select(a => a.Key + "=" + a.Value))));
    }

    public DeepLinksTests()
    {
        calls.Clear();
        // The protocol is set and a resume is done before each test, so the intent is looked for
        // again.
        DeepLinks.deeplinkProtocol = "failyrider";
        DeepLinks.ResumeApplication();
    }

    // Later tests find the links looked for, as at a fresh start.
    public void Dispose() { DeepLinks.ResumeApplication(); }

    [Fact]
    public void LaunchLink_ReachesItsHandlerOnce_AndANewLinkAfterResume()
    {
        Host.LaunchIntentData = "failyrider://testlink/cars/red?a=1&b=2";
        DeepLinks.DoDeepPendingDeeplinks();
        // A second dispatch of the same intent without a resume adds nothing.
        DeepLinks.DoDeepPendingDeeplinks();
        Assert.Equal(new[] { "cars/red?a=1&b=2" }, calls);

        // The same intent, stamped as handled, is left alone after a resume.
        DeepLinks.ResumeApplication();
        DeepLinks.DoDeepPendingDeeplinks();
        // A new intent waits for the resume.
        Host.LaunchIntentData = "failyrider://testlink/bikes";
        DeepLinks.DoDeepPendingDeeplinks();
        Assert.Single(calls);

        DeepLinks.ResumeApplication();
        DeepLinks.DoDeepPendingDeeplinks();
        Assert.Equal(new[] { "cars/red?a=1&b=2", "bikes" }, calls);
    }

    [Fact]
    public void OtherScheme_IsIgnored_AndAnOddQuery_GivesNoArguments()
    {
        Host.LaunchIntentData = "https://testlink/cars";
        DeepLinks.DoDeepPendingDeeplinks();
        Assert.Empty(calls);

        Host.LaunchIntentData = "failyrider://testlink/cars?a=1&b";
        DeepLinks.ResumeApplication();
        DeepLinks.DoDeepPendingDeeplinks();
        // In "a=1&b" the key b has no value, so the handler gets null args and records just
        // "cars".
        Assert.Equal(new[] { "cars" }, calls);
    }
}
