using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DragCircle : MonoBehaviour
{
    Material material;
    public Transform dragPoint;
    float defaultFade = 0.2f;
    float radius;

    void Start()
    {
        // sharedMaterial is edited, so _Fade changes affect every renderer using this material.
        material = GetComponentInChildren<Renderer>().sharedMaterial;
    }

    public void UpdateCircle(Vector3 playerPos, Vector3 shootDirection)
    {
        material.SetFloat("_Fade", defaultFade);

        transform.position = new Vector3(playerPos.x, playerPos.y, transform.position.z);
        transform.right = shootDirection;

        float target = 1.1f;
        float easeSpeed = 10;
        // Eases the radius toward 1.1 by deltaTime*10 per frame, about 17% of the gap at 60 fps.
        radius = (1 - Time.deltaTime * easeSpeed) * radius + Time.deltaTime * easeSpeed * target;
        transform.localScale = Vector3.one * radius;
    }

    public void RemoveCircle(bool shoot)
    {
        // Stops any earlier removal so two coroutines never drive scale and fade at once.
        StopAllCoroutines();
        StartCoroutine(RemoveCircleRoutine(shoot));
    }

    /// <summary>
    /// Over about 0.25 s it grows the scale by 2 for a shot or shrinks it to zero otherwise, fading
    /// out as it goes. Then it parks the circle off-screen and resets the radius so the next drag
    /// eases in from zero.
    /// </summary>
    IEnumerator RemoveCircleRoutine(bool goOut)
    {
        float a = 0;
        Vector3 startScale = transform.localScale;

        float dir = goOut ? 2 : -startScale.x;

        while (a < 1)
        {
            a = Mathf.Clamp01(a + Time.deltaTime * 4);
            transform.localScale = startScale + Vector3.one * a * dir; 
            material.SetFloat("_Fade", defaultFade * (1 -a));
            yield return 0;
        }

        transform.position = new Vector3(10000, 10000, transform.position.z);
        radius = 0;
    }
}
