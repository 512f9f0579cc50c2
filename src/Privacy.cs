using System;
using UnityEngine;
using UnityEngine.Analytics;

// Privacy State
public static class Privacy
{
	public const string POLICY_URL = "http://policy.example/privacy-policy/";
	public const string TERMS_URL = "http://policy.example/terms-of-use/";

	//opt-out handling

	public static PrivacyOptOut optOut;

    public static void OpenPolicy()
    {
        Application.OpenURL(POLICY_URL);
    }

    public static void OpenTermsOfUse()
	{
        Application.OpenURL(TERMS_URL);
    }

	public static void SetOptOutStatus(bool collection_disabled)
	{
		// True becomes CollectionDisabled and false becomes None.
		optOut.status = collection_disabled ?
			PrivacyOptOutStatus.CollectionDisabled :
			PrivacyOptOutStatus.None;
	}

	public static void OptOutUrlFetchSuccess(string privacy_url)
	{
		// We got the URL, but it may or may not be empty

		if (!String.IsNullOrEmpty(privacy_url))
		{
			// Website sent a valid URL
			optOut.state = PrivacyOptOutState.UrlValid;
			optOut.url = privacy_url;
		}
		else
		{
			// No data-collection until user accepts privacy message, and no privacy-URL exists
			optOut.state = PrivacyOptOutState.None;
		}
	}

	public static void OptOutUrlFetchFailure(string err)
	{
		// Something is wrong... Device is probably offline
		optOut.state = PrivacyOptOutState.NoInternet;
	}

	// User can launch opt-out settings
	public static void OpenOptOut()
	{
		// The browser opens only after a fetch has returned a non-empty URL.
		if (optOut.state == PrivacyOptOutState.UrlValid)
		{
			if (!String.IsNullOrEmpty(optOut.url))
			{
				Application.OpenURL(optOut.url);
			}
			else
			{
				Debug.LogWarning("WARNING: Opt-out URL is empty.");
			}
		}
	}

	// Client polls for updates (1 per 5 sec)
	public static void Update(float dt)
	{
		// Requests for opt-out settings are async
		if (!optOut.statusFetching)
		{
			if (optOut.statusFetchDelay <= 0)
			{
				// Get opt-out status from server
				optOut.statusFetchDelay = 5f;
				// The delay is reset before the request, so the next poll waits 5 seconds whenever
				// this one answers.
				DataPrivacy.FetchOptOutStatus(Privacy.SetOptOutStatus);
			}
			else
			{
				optOut.statusFetchDelay -= dt;
			}
		}

		// Being offline overrides any other state every frame. A failed fetch also sets
		// NoInternet, so the next frame with a connection starts a new fetch.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
            optOut.state = PrivacyOptOutState.NoInternet;
		}
		else if (optOut.state != PrivacyOptOutState.UrlValid &&
				 optOut.state != PrivacyOptOutState.FetchingUrl)
		{
			// FetchingUrl blocks a second request while one is pending.
			optOut.state = PrivacyOptOutState.FetchingUrl;
			DataPrivacy.FetchPrivacyUrl(
				Privacy.OptOutUrlFetchSuccess,
				Privacy.OptOutUrlFetchFailure);
		}
	}

    // Description of data collection we want to show to user
	public static PrivacyUi GetUi()
	{
		PrivacyUi ui = new PrivacyUi();

		// Messages in priority order are offline, connecting, collection disabled, then valid URL.
		// The None state leaves the message unset.
		if (optOut.state == PrivacyOptOutState.NoInternet)
		{
            ui.msg = "No internet </3";
		}
		else if (optOut.state == PrivacyOptOutState.FetchingUrl)
		{
            ui.msg = "Connecting...";
		}
		else if (optOut.status == PrivacyOptOutStatus.CollectionDisabled)
		{
            ui.msg = "Data collection is disabled <3";
		}
		else if (optOut.state == PrivacyOptOutState.UrlValid)
		{
            ui.msg = "Access may be blocked if you use a pop-up blocker.";
		}

        ui.label = "Data Settings...";
        // Enabled under the same condition that OpenOptOut checks.
        ui.buttonEnabled = (optOut.state == PrivacyOptOutState.UrlValid);

        return ui;
    }
}
