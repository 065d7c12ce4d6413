/*
 * Hands out reusable child objects by name. The two Get methods first look for an inactive child
 * whose name matches exactly or with the "(Clone)" suffix that Instantiate adds. If none is free,
 * they copy the template child of that exact name and parent the copy back under the same pool.
 * Objects are never activated here, so a caller shows one and deactivating it makes it available
 * again.
 */
using TMPro;
using UnityEngine;


public class ObjectPool : MonoBehaviour {
    public GameObject GetObject(string _name) {

        bool isHad = false;

        // The first inactive match is returned at once; isHad only becomes true on that return
        // path, so the block below runs only when the scan found nothing.
        for (int i = 0; i < transform.childCount; i++) {
            if (!isHad && !transform.GetChild(i).gameObject.activeSelf) {
                if (transform.GetChild(i).gameObject.name.Equals(_name) || transform.GetChild(i).gameObject.name.Equals(_name + "(Clone)")) {
                    isHad = true;
                    return transform.GetChild(i).gameObject;
                }
            }
        }

        if (!isHad) {
            // Transform.Find matches the exact name only, so a child named _name must exist; if it
            // doesn't, Find returns null and .gameObject throws.
            GameObject _obj = Instantiate(transform.Find(_name).gameObject);
            _obj.transform.localScale = Vector3.one;
            _obj.transform.SetParent(transform);
            return _obj;
        }

        return null;
    }

    /// <summary>
    /// Takes the first child matching the name, active or not, and never creates one; it gives null
    /// when no child matches.
    /// </summary>
    public Block OnlyGetBlock(string _name) {

        for (int i = 0; i < transform.childCount; i++) {
            if (transform.GetChild(i).gameObject.name.Equals(_name) || transform.GetChild(i).gameObject.name.Equals(_name + "(Clone)")) {
                return transform.GetChild(i).GetComponent<Block>();
            }
        }
        return null;
    }

    /// <summary>
    /// Same scan-then-copy as GetObject, but over the given _textPool's children instead of this
    /// object's.
    /// </summary>
    public GameObject GetTextUIObject(string _name, Transform _textPool) {

        bool isHad = false;

        for (int i = 0; i < _textPool.childCount; i++) {
            if (!isHad && !_textPool.GetChild(i).gameObject.activeSelf) {
                if (_textPool.GetChild(i).gameObject.name.Equals(_name) || _textPool.GetChild(i).gameObject.name.Equals(_name + "(Clone)")) {
                    isHad = true;
                    return _textPool.GetChild(i).gameObject;
                }
            }
        }

        if (!isHad) {
            GameObject _obj = Instantiate(_textPool.Find(_name).gameObject);
            _obj.transform.localScale = Vector3.one;
            _obj.transform.SetParent(_textPool);
            return _obj;
        }

        return null;
    }
}
