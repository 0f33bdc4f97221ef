using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;


public class CardUnlocker : MonoBehaviour {
    /// <summary>
    /// This is a prefab we keep in the scene as reference to duplicate for new cards shown
    /// </summary>
    private GameObject card;

    /// <summary>
    /// Holds the current card which is displayed on screen, null if none
    /// </summary>
    private GameObject displayedCard;

    /// <summary>
    /// A reference to the button which opens the collection
    /// </summary>
    private RectTransform collectionButton;

    /// <summary>
    /// When registering a card, this pointer will point to the dino we last registered
    /// </summary>
    private Dino lastScannedDino;

    /// <summary>
    /// Reference prefab for footsteps as after-effect of registering a card
    /// </summary>
    private GameObject foot;

    /// <summary>
    /// Reference prefab for explosion effect after registering a card
    /// </summary>
    private GameObject explosion;

    /// <summary>
    /// The collection button identity scale, used to revalidate the original
    /// scale after a special effect was applied
    /// </summary>
    private Vector3 collectionButtonIdentityScale;

    /// <summary>
    /// Holds a cache of footsteps to display
    /// </summary>
    private readonly List<GameObject> footsteps = new List<GameObject>();

    private void Awake() {
        card = transform.FindChild("r_Card").gameObject;
        collectionButton = GameObject.Find("r_VerzamelingButton").GetComponent<RectTransform>();
        collectionButtonIdentityScale = collectionButton.transform.localScale;

        card.SetActive(false);
        explosion = GameObject.Find("r_ExplosionEffect");
        explosion.SetActive(false);

        foot = transform.FindChild("r_FootContainer").FindChild("r_Foot").gameObject;
        // buffer a couple of footsteps and pre instantiate them
        for (var i = 0; i < 5; i++) {
            GameObject footstep = Instantiate(foot);
            footstep.transform.SetParent(foot.transform.parent, true);
            footstep.transform.localScale = Vector3.one;
            footstep.SetActive(false);
            footsteps.Add(footstep);
        }
        foot.SetActive(false);
    }

    public bool RegisterCard(Dino dino) {
        // Only one card is shown at a time; a scan during the reveal, or of a card already
        // unlocked, returns false and changes nothing.
        if (displayedCard != null) return false;
        if (dino.IsUnlocked) return false;
        //Stop scanning on unlocked card
        TrackerManager.Instance.GetTracker<ObjectTracker>().Stop();

        ShowCard(dino.CardSprite);
        dino.IsUnlocked = true;
        lastScannedDino = dino;

        return true;
    }

    public Dino GetLastScannedDino() {
        return lastScannedDino;
    }

    private void ShowCard(Sprite sprite) {
        DoCard(sprite);

        var footParentRect = foot.transform.parent.GetComponent<RectTransform>();

        foreach (var footprint in footsteps) DoParticle(footprint, footParentRect);

        DoExplosion();

        var sound = GameObject.Find("r_CardIndraaienUnlock").GetComponent<AudioSource>();
        sound.Play();
    }

    private void DoCard(Sprite sprite) {
        displayedCard = Instantiate(card);

        // Copy stuff over
        displayedCard.transform.SetParent(card.transform.parent, true);
        // Placing it first among its siblings draws the card behind the other children of the same
        // parent.
        displayedCard.transform.SetAsFirstSibling();
        displayedCard.SetActive(true);
        displayedCard.GetComponentInChildren<Image>().sprite = sprite;
        var rect = displayedCard.GetComponent<RectTransform>();
        rect.localPosition = card.GetComponent<RectTransform>().localPosition;
        rect.localScale = Vector3.zero;

        displayedCard.GetComponent<RectTransform>()
            .DOScale(1, 0.7f)
            .OnComplete(OnCardShown)
            .SetEase(Ease.OutBack);

        // A random tilt of 5 to 20 degrees, either way, plus two full turns. Rotating to 720 + 12
        // = 732 spins twice and settles at 12 degrees; FastBeyond360 keeps the full turns instead
        // of taking the shortest path.
        var rot = Random.Range(5f, 20f);
        if (Random.value >= 0.5)
            rot = -rot;
        rot += 720;

        rect.DORotate(new Vector3(0, 0, rot), 0.7f, RotateMode.FastBeyond360);
    }

    private static void DoParticle(GameObject footprint, RectTransform parentRect) {
        footprint.SetActive(true);

        var footprintRect = footprint.GetComponent<RectTransform>();
        var img = footprint.GetComponent<Image>();

        // The footprints are pooled and reused on every unlock, so tweens left over from the last
        // card are killed before new ones start.
        DOTween.Kill(footprint);
        DOTween.Kill(footprintRect);
        DOTween.Kill(img);

        // Footprint position
        footprintRect.localScale = Vector3.one * Random.Range(1.5f, 3f);
        footprintRect.localEulerAngles = new Vector3(0, 0, Random.Range(0, 360));

        var start = new Vector3();
        start.x = Random.Range(-parentRect.rect.width / 2, parentRect.rect.width / 2);
        start.y = Random.Range(-parentRect.rect.height / 2, parentRect.rect.height / 2);
        footprintRect.localPosition = start;

        // The shake is delayed until the 0.1 s fade-in is complete.
        footprintRect.DOShakePosition(0.3f, 1, 10, 90, false).SetDelay(0.3f);
        footprintRect.DOScale(50f, 7f);

        // alpha
        var color = img.color;
        color.a = 0;
        img.color = color;

        // transparency
        var delay = 0f;
        var inspeed = 0.1f;
        var maxTime = 1.4f;

        img.DOFade(1, inspeed).SetDelay(delay).OnComplete(() => {
            // The fade-out length makes the whole fade last maxTime, here 1.4 - 0 - 0.1 = 1.3 s,
            // after which the footprint goes back to the pool.
            img.DOFade(0, maxTime - delay - inspeed).OnComplete(() => { footprint.SetActive(false); });
        });
    }

    private void DoExplosion() {
        explosion.SetActive(true);

        explosion.transform.SetAsFirstSibling();

        foreach (Transform child in explosion.transform) {
            var img = child.GetComponent<Image>();
            child.localScale = Vector3.one;
            DOTween.Kill(child);
            DOTween.Kill(img);

            if (child.name == "r_Radial") {
                var color = img.color;
                color.a = 0;
                img.color = color;

                child.DOScale(10f, 1f);
                img.DOFade(1, 0.5f);
                // With a 0.5 s delay, the fade-out starts just as the fade-in ends, giving a 1 s
                // pulse.
                img.DOFade(0, 0.5f).SetDelay(0.5f);
            }
            else {
                var color = img.color;
                color.a = 1;
                img.color = color;

                child.DOScaleX(10f, 1f);
                // Every non-radial child hides the whole explosion when its fade ends, and since
                // all of them fade for 1 s, the first one to finish ends the effect.
                img.DOFade(0, 1f).OnComplete(() => { explosion.SetActive(false); });
            }
        }
    }

    private void OnCardShown() {
        var clickable = displayedCard.GetComponentInChildren<Button>();
        clickable.interactable = true;
        clickable.onClick.AddListener(OnCardTapped);
        // With no tap, the card closes by itself one second after it has been shown.
        Invoke("OnCardTapped", 1f); // Auto close if no input 
    }

    private void OnCardTapped() {
        // A tap cancels the pending auto close, so the card is put away only once.
        CancelInvoke("OnCardTapped");

        // Resume scanning
        TrackerManager.Instance.GetTracker<ObjectTracker>().Start();

        var clickable = displayedCard.GetComponentInChildren<Button>();
        clickable.interactable = false;
        clickable.onClick.RemoveListener(OnCardTapped);

        var sound = GameObject.Find("r_CardWegdraaien").GetComponent<AudioSource>();
        sound.Play();

        // Animate into collection button
        var cardRect = displayedCard.GetComponent<RectTransform>();
        cardRect.DORotate(new Vector3(0, 0, 720), 0.3f, RotateMode.FastBeyond360);
        cardRect.DOScale(Vector3.one * 0.3f, 0.15f);
        cardRect.DOLocalMove(collectionButton.localPosition, 0.25f)
            .OnComplete(() => {
                // The scale is restored before the punch so repeated punches don't build on a
                // scale left by a punch that was cut off.
                collectionButton.transform.localScale = collectionButtonIdentityScale;

                collectionButton.DOKill();
                collectionButton.DOPunchScale(Vector3.one * 0.25f, 0.3f, 10, 1);
                collectionButton.DOPunchRotation(Vector3.one * 0.25f, 0.3f, 20, 1);

                // Destroying the card clears displayedCard, so that RegisterCard will take the
                // next card.
                Destroy(displayedCard);
            });
    }
}
