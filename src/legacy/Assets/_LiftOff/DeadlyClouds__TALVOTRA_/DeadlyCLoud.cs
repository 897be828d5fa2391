/*
 * A cloud that kills the player on contact, grows from nothing over time, and destroys itself.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DeadlyCloud : Cloud
{

    public Vector2 size = new Vector2(1, 1);
    public float duration = 5.0f;
    float m_elapsedTime = 0;
    public bool faceCameda = true;


    protected override void autoBuild()
    {
        base.autoBuild();
    }

    // Use this for initialization
    protected override void doStart()
    {
    }

    protected override void handlePlayerCollision(PlayerCharacter pc)
    {
        pc.applyStatusEffect(PlayerCharacter.Status.CLOUDDEATH, 0);
    }

    protected override void doOnTriggerEnter(Collider entering_object)
    {
    }

    // Update is called once per frame
    protected override void doUpdate()
    {
        m_elapsedTime += Time.deltaTime;
        // Scale grows linearly and equals size when the elapsed time reaches duration.
        transform.localScale = new Vector3(size.x * m_elapsedTime / duration, size.y * m_elapsedTime / duration, 1);
        // value drops below zero once the elapsed time exceeds 1.5 × duration. With duration 5,
        // the cloud is destroyed after 7.5 s, at 1.5 × size.
        float value = 1.0f - Mathf.Pow((m_elapsedTime - duration / 2.0f) / duration, 2.0f);
        if (value < .0f)
        {
            Destroy(gameObject);
        }
    }
}
