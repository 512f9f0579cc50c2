using UnityEngine;
using UnityEngine.UI;


public class AboutMenu : MonoBehaviour
{
    enum State
    {
        Active,
        Success
    }

    
	[SerializeField]
	GameObject scrollCredits;
	[SerializeField]
	float speed = 100f;
	[SerializeField]
	float startPosition = 100f;
	[SerializeField]
	float repeatAtPosition = 4800f;
	[SerializeField]
	float repeatPosition;
	[SerializeField]
	CanvasGroup aboutMenuGroup;
	[SerializeField]
	CanvasGroup credits;
	[SerializeField]
	Image socialMediaBar;

    State state = State.Active;
    float fadeTimer = 0f;
    readonly float FADE_TIME = 0.33f;
    
	void OnEnable () 
	{
		scrollCredits.transform.position = new Vector3 (scrollCredits.transform.position.x, startPosition, scrollCredits.transform.position.z);
		fadeTimer = FADE_TIME;

		credits.alpha = 0f;
		socialMediaBar.color = new Color (socialMediaBar.color.r, socialMediaBar.color.g, socialMediaBar.color.b, 0f);

		StartCoroutine (SelfCareUtil.FadeCanvas (aboutMenuGroup, 0f, 1f, FADE_TIME, false));
		StartCoroutine (SelfCareUtil.FadeCanvas (credits, 0f, 1f, FADE_TIME, false));
        aboutMenuGroup.interactable = true;

        state = State.Active;
    }

    void OnDisable()
    {
        credits.alpha = 0f;
    }

	void Update () 
	{
        if(state == State.Active)
        {
            UpdateActive();
        }
        else
        {
            UpdateSuccess();
        }
	}

    void UpdateActive()
    {
		if (fadeTimer > 0) {
			fadeTimer -= Time.deltaTime;
			if (fadeTimer <= 0) {
				credits.alpha = 1f;
				socialMediaBar.color = new Color (socialMediaBar.color.r, socialMediaBar.color.g, socialMediaBar.color.b, 1f);
				GameFlowManager.Instance.PostStartCredits ();
			}
		}

        if (scrollCredits.transform.position.y > repeatAtPosition)
        {
            scrollCredits.transform.position = new Vector3 (scrollCredits.transform.position.x, repeatPosition, scrollCredits.transform.position.z);
        }
        else {
#if UNITY_IOS || UNITY_ANDROID || UNITY_BLACKBERRY || UNITY_WP8
            if (Input.touchCount > 0)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Moved)
                {
					Vector2 deltaPosition = Input.GetTouch (0).deltaPosition;
					scrollCredits.transform.Translate (Vector3.up * deltaPosition.y);
					if (scrollCredits.transform.position.y < repeatPosition)
						scrollCredits.transform.position = new Vector3 (scrollCredits.transform.position.x, repeatPosition, scrollCredits.transform.position.z);
                }
                else
                {
                    scrollCredits.transform.Translate(Vector3.up * Time.deltaTime * speed);
                }
            }
            else
            {
                scrollCredits.transform.Translate(Vector3.up * Time.deltaTime * speed);
            }
#else
            scrollCredits.transform.Translate(Vector3.up * Time.deltaTime * speed);
#endif
        }
    }

    void UpdateSuccess()
    {
        fadeTimer -= Time.deltaTime;

        if (fadeTimer <= 0)
        {
            GameFlowManager.Instance.CloseCredits();
        }
    }

    public void OnCloseButton()
    {
        if(state == State.Active)
        {
			if (fadeTimer > 0f) {
				GameFlowManager.Instance.PostStartCredits ();
			}
			fadeTimer = FADE_TIME;
			credits.alpha = 0f;
			socialMediaBar.color = new Color (socialMediaBar.color.r, socialMediaBar.color.g, socialMediaBar.color.b, 0f);

            StartCoroutine (SelfCareUtil.FadeCanvas (aboutMenuGroup, 1f, 0f, FADE_TIME, false));
            aboutMenuGroup.interactable = false;

            GameFlowManager.Instance.PreCloseCredits();

            state = State.Success;
        }
    }
}
