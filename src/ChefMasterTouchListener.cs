/*
 * Sets the ChefMaster's Touched flag when a move input's ray hits its collider. The ChefMaster and
 * collider are looked up in the children on the first move event after each enable, and that
 * collider is turned on then. OnDisable turns the collider off and clears the cache, so the next
 * enable looks them up again.
 */
using UnityEngine;

public class ChefMasterTouchListener : MonoBehaviour 
{
    private Collider m_Collider;
    private ChefMaster m_ChefMaster;
    bool m_bCheckedChildren = false;

	void OnEnable()
	{
		ZEventSystem.AddListener<InputMoveEvent>(OnInputMoveEvent);
	}

	void OnDisable()
	{
		ZEventSystem.RemoveListener<InputMoveEvent>(OnInputMoveEvent);

        if (m_Collider != null)
        {
            m_Collider.enabled = false;
        }

        m_Collider = null;
        m_ChefMaster = null;
        m_bCheckedChildren = false;
	}

	void OnInputMoveEvent(InputMoveEvent e)
	{
        if (!m_bCheckedChildren)
        {
            m_ChefMaster = GetComponentInChildren<ChefMaster>();
            m_Collider = GetComponentInChildren<Collider>();

            if (m_Collider != null)
            {
                m_Collider.enabled = true;
            }

            m_bCheckedChildren = true;//because this trigger is put on the canvas(vs. the gameobject with the collider) we only ever want to check once (and again onEnable)
        }

        if (m_ChefMaster == null || m_Collider == null || e == null || e.posTime == null) return;

        Ray ray = Camera.main.ScreenPointToRay(e.posTime.m_vPos);
        RaycastHit hit = new RaycastHit();
        // Tests only this one collider, out to 100 units, so other colliders in front of it do not
        // block the hit.
        bool hitChefMaster = m_Collider.Raycast(ray, out hit, 100);

        if (hitChefMaster) 
        {
            m_ChefMaster.ParamSet(ChefMaster.eParams.Touched, true);
        }
	}
}
