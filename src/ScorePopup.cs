/*
 * Floating score label that is placed by screen coordinates and returned to HUD pools when done.
 * SetPosition turns a pixel position into normalized anchors. Once SetCritical(true) has been
 * called, every SetText overload returns early, so critical popups keep their text. Recycling
 * resets the scale and colour, then gives the object to the critical or the normal pool depending
 * on that same flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScorePopup : MonoBehaviour
{
    [Header("Rect Transform")]
    [SerializeField] private RectTransform rect;

    [Header("Text")]
    [SerializeField] private Text scoreText;

    [Header("Animator")]
    [SerializeField] private Animator animator;

    [SerializeField] private bool startWithRandomRotation = false;

    private bool isCritical = false;

    public void SetCritical(bool _isCritical)
    {
        isCritical = _isCritical;
    }

    public void SetPosition(Vector2 _position)
    {
        // Dividing by the screen size gives anchor values from 0 to 1. For example, (540, 960) on
        // a 1080 by 1920 screen becomes (0.5, 0.5), and equal min and max anchors pin the rect to
        // that point.
        _position.x = _position.x / GameManager.SCREEN_WIDTH;
        _position.y = _position.y / GameManager.SCREEN_HEIGHT;
        rect.anchorMin = _position;
        rect.anchorMax = _position;
        if (startWithRandomRotation)
            SetRandomRotation();
    }

    private void SetRandomRotation()
    {
        Vector3 euler = rect.localRotation.eulerAngles;
        // The int overload of Random.Range excludes its max, so the tilt is a whole number of
        // degrees from -8 to 7.
        euler.z = UnityEngine.Random.Range(-8, 8);
        rect.localRotation = Quaternion.Euler(euler);
    }

    private void SetRandomScale()
    {
        float scale = UnityEngine.Random.Range(0.65f, 1.35f);
        rect.localScale *= scale;
    }

    public void SetText(int _score, Color _colour)
    {
        if (isCritical)
            return;
        scoreText.text = _score.ToString();
        scoreText.color = _colour;
    }

    public void SetText(string _score)
    {
        if (isCritical)
            return;
        scoreText.text = _score + "";
    }

    public void SetText(int _score)
    {
        if (isCritical)
            return;
        scoreText.text = _score.ToString();
    }

    public void SetText(string _text, Color _colour)
    {
        if (isCritical)
            return;
        scoreText.text = _text;
        scoreText.color = _colour;
    }

    public void SetColour(Color _colour)
    {
        scoreText.color = _colour;
    }

    public void SetAnimationTrigger(string _trigger)
    {
        if (animator == null)
            animator = GetComponent<Animator>();
        animator.SetTrigger(_trigger);
    }

    public void PlayAnimation(string _anim)
    {
        if (animator == null)
            animator = GetComponent<Animator>();
        animator.Play(_anim, 0, 0);
    }

    public void RecycleScorePopup()
    {
        rect.localScale = Vector3.one;
        scoreText.color = Color.white;
        // isCritical picks the pool, so it must still hold the value set for this popup when it is
        // recycled.
        if (isCritical)
            UIManager.UI_HUD.RecycleCriticalPopup(this.gameObject);
        else
            UIManager.UI_HUD.RecycleScorePopup(this.gameObject);
    }

    public void RecycleTicker()
    {
        UIManager.UI_HUD.RecycleTickerPopup(this.gameObject);
    }
}
