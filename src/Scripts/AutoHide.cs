using UnityEngine;

public class AutoHide : MonoBehaviour
{
    private float _timeToHide = 0;

    /// <summary>
    /// Hide this object after some seconds, counted while it is active
    /// </summary>
    /// <param name="_seconds"></param>
    public void AutoHideAfter(float _seconds)
    {
        _timeToHide = _seconds;
    }

    void Update()
    {
        if (_timeToHide <= 0)
            return;
        _timeToHide -= Time.deltaTime;
        if (_timeToHide <= 0)
        {
            gameObject.SetActive(false);
        }
    }
}
