/*
 * Draws a gizmo skeleton for each transform under this object, in edit mode as well. OnDrawGizmos
 * walks the hierarchy depth-first and draws a bone for each non-root transform. Head and RotHead
 * read the shared field now, so the drawing code sets now before it reads them.
 */
using UnityEngine;

[ExecuteInEditMode]
public class BoneDebug : MonoBehaviour {
	
	public Transform 		now;
	public Color			color 					= Color.white;
	public float			length 					= 1.01f;
	public float			nowlength 				= 1.01f;

	public Vector3 Head
	{
		get
		{
			// With exactly one child, the bone reaches that child: a child 2 units away gives a
			// head 2 units along forward.
			if(now.childCount == 1){
				nowlength = (now.position - now.GetChild(0).position).magnitude;
			} else {
				nowlength = length;
			}
			
			Vector3 head = Vector3.forward * nowlength;
			Matrix4x4 local = Matrix4x4.identity;
			local.SetTRS(now.localPosition, now.localRotation, now.localScale);

			Matrix4x4 p = Matrix4x4.identity;
			p = now.parent.transform.worldToLocalMatrix;
			
			// Inverting the parent's worldToLocal gives its local-to-world matrix, so the head
			// ends up in world space.
			local = p.inverse * local;
			
			head = local.MultiplyPoint3x4(head);
			return head;
		}
		
	}

	public Vector3 RotHead
	{
		get
		{
			Vector3 head = Vector3.up * length/2;
			Matrix4x4 local = Matrix4x4.identity;
			local.SetTRS(now.localPosition, now.localRotation, now.localScale);
			
			Matrix4x4 p = Matrix4x4.identity;
			p = now.parent.transform.worldToLocalMatrix;
			
			local = p.inverse * local;
			
			head = local.MultiplyPoint3x4(head);
			return head;
		}
		
	}

	void RenderBonesRecursvely(Transform t)
	{
		foreach(Transform ct in t)
		{
			Gizmos.color = color;
			RenderBonesRecursvely(ct);
		}
		
		// The root is skipped because Head needs a parent.
		if(t.root == t)
			return;
		
		Gizmos.color = Color.green;
		Gizmos.DrawLine(t.position, t.position + t.rotation*Vector3.up*length/2);
		
		Gizmos.color = Color.blue;
		now = t;
		
		int divisor = 5;
		
		// Rotating a fifth of the bone by ±45° about t.right gives two side points that outline
		// the bone.
		Vector3 v = Quaternion.AngleAxis(45, t.right) * (((Head) - t.position)/divisor);
		Gizmos.DrawLine(t.position, t.position +v);
		Gizmos.DrawLine(t.position  + v, Head);
		v = Quaternion.AngleAxis(-45, t.right) * (((Head) - t.position)/divisor);
		Gizmos.DrawLine(t.position, t.position + v);
		Gizmos.DrawLine(t.position  + v, Head);
		
		Gizmos.DrawLine(t.position, Head);
		
		
		Gizmos.color = new Color(Gizmos.color.r, Gizmos.color.g, Gizmos.color.b, 0.5f);
		
		float len = Vector3.Distance(Head, t.position);
		
		// The sphere radius is a tenth of the bone length, so a 2-unit bone gives 0.2.
		Gizmos.DrawSphere(Head, len/10);
	}
	
	
	void OnDrawGizmos() {
		RenderBonesRecursvely(transform);
	}
}
