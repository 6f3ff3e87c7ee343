using UnityEngine;

/// <summary>
/// Moves this transform smoothly to its starting local position plus an offset along direction.
/// </summary>
public class LerpTo : MonoBehaviour
{
    public Vector3 direction = Vector3.forward;
    public float speed = 5;

    private Vector3 _startPosition;
    private Vector3 _target;

    void Awake()
    {
        _startPosition = transform.localPosition;
        _target = _startPosition;
    }

    public void SetOffset(float offset)
    {
        _target = _startPosition + direction * offset;
    }

    void Update()
    {
        transform.localPosition = Vector3.Lerp(transform.localPosition, _target, speed * Time.deltaTime);
    }
}
