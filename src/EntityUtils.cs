/*
 * Static helpers that classify entities against the local player, collect child objects to hide,
 * parse entity ids from GameObject names, snap points to the terrain, and convert between facing
 * angles and direction vectors. The relationship checks read World.myself's id and camp at call
 * time.
 */
using UnityEngine;
using System.Collections.Generic;
using Com.Core;

public static class EntityUtils
{
    public static bool IsMyFriend(this EntityParent entity)
    {
        // Camp.NULL never counts as a friend, and IsMyEnemy is the exact negation of this test.
        return entity.camp != Camp.NULL && entity.camp == World.myself.camp;
    }

    public static bool IsMyEnemy(this EntityParent entity)
    {
        return entity.camp == Camp.NULL || entity.camp != World.myself.camp;
    }

    public static List<GameObject> GetHidePartList(Transform transform)
    {
        // Only direct children are checked. A child is collected when its name marks it as a hide
        // part or when it has a SkinnedMeshRenderer or MeshRenderer. A null transform gives an
        // empty list.
        List<GameObject> tmpList = new List<GameObject>();

        if (transform == null)
        {
            return tmpList;
        }

        int childCount = transform.childCount;
        for (int i = 0; i < childCount; i++)
        {
            Transform t = transform.GetChild(i);
            SkinnedMeshRenderer sm = t.gameObject.GetComponent<SkinnedMeshRenderer>();
            MeshRenderer mr = t.gameObject.GetComponent<MeshRenderer>();

            if (IsHidePart(t.name))
            {
                tmpList.Add(t.gameObject);
                continue;
            }
            else if (sm != null)
            {
                tmpList.Add(t.gameObject);
                continue;
            }
            else if (mr != null)
            {
                tmpList.Add(t.gameObject);
                continue;
            }
        }

        return tmpList;
    }

    public static bool IsHidePart(string name)
    {
        // Case-insensitive prefix test, so Slot_Foot_L and 1001_arm both match.
        string lowName = name.ToLower();

        return lowName.StartsWith("10") || lowName.StartsWith("slot_foot") || lowName.StartsWith("bullet");
    }

    public static Relationship GetRelationship(EntityParent entity)
    {
        return GetRelationship(entity.id, entity.camp);
    }

    public static Relationship GetRelationship(ulong entityId, Camp camp)
    {
        // The id test runs first, so the player's own id is Myself regardless of camp; Camp.NULL
        // is always treated as an enemy.
        if (entityId == World.myself.id)
        {
            return Relationship.Myself;
        }

        if (camp == Camp.NULL)
        {
            return Relationship.Enemy;
        }

        if (camp == World.myself.camp)
        {
            return Relationship.Friend;
        }

        return Relationship.Enemy;
    }

    public static ulong GetEntityId(GameObject go)
    {
        string goName = go.name;
        // The id is the text after the last underscore, so ball_42 gives 42. A name without an
        // underscore gives 0, and a non-numeric or empty suffix makes ulong.Parse throw.
        int lastIndex = goName.LastIndexOf("_");

        if (lastIndex > -1)
        {
            string id = goName.Substring(lastIndex + 1, goName.Length - lastIndex - 1);

            return ulong.Parse(id);
        }

        return 0;
    }

    /// <summary>
    /// 获取点对应的地表上的坐标
    /// </summary>
    /// <param name="point"></param>
    /// <returns></returns>
    public static Vector3 GetPointInTerrian(Vector3 point)
    {
        RaycastHit hit = new RaycastHit();

        // Casts straight down from y=1000 to y=-1000; the Terrain mask hits only the Terrain layer.
        bool isHit = Physics.Linecast(new Vector3(point.x, 1000, point.z), new Vector3(point.x, -1000, point.z), out hit, (int)GameLayermask.Terrain);

        if (isHit)
        {
            // The hit point is raised by 0.1 on y; without a hit, the input point is returned
            // unchanged.
            return new Vector3(hit.point.x, hit.point.y + 0.1f, hit.point.z);
        }
        else
        {
            return point;
        }
    }

    /// <summary>
    /// 获取角度对应的方向向量
    /// </summary>
    /// <param name="face"></param>
    /// <returns></returns>
    public static Vector2 GetDireByFace(float face)
    {
        Vector2 dire = Vector2.zero;

        // face is in degrees clockwise from +y, so 0 gives (0, 1) and 90 gives (1, 0). Each
        // component is rounded to three decimals by formatting and re-parsing, so 45 gives (0.707,
        // 0.707).
        float x = Mathf.Sin(face * Mathf.PI / 180);
        float y = Mathf.Cos(face * Mathf.PI / 180);
        
        dire.x = float.Parse(x.ToString("f3"));
        dire.y = float.Parse(y.ToString("f3"));
        return dire;
    }

    /// <summary>
    /// 得到对应的欧拉角度
    /// </summary>
    /// <param name="direction"></param>
    /// <returns></returns>
    public static int GetEulerAngle(Vector2 direction)
    {
        // Vector2.Angle from (0,-1) is unsigned, from 0 to 180, so the sign of x picks the side,
        // and x = 0 counts as negative. For example, (1,0) gives 0, (0,1) gives 90, (-1,0) gives
        // 180 and (0,-1) gives 270; the result is truncated into 0 to 359.
        int i = direction.x > 0 ? 1 : -1;

        float angle = (i * Vector2.Angle(new Vector2(0, -1), direction) - 90+ 360)%360;

        return (int)angle;
    }

    public static Vector3 GetEulerAngleVector3(Vector2 direction)
    {
        // Computes the same angle as GetEulerAngle and places it on the z axis.
        int i = direction.x > 0 ? 1 : -1;

        float angle = (i * Vector2.Angle(new Vector2(0, -1), direction) - 90 + 360) % 360;

        return new Vector3(0,0,(int)angle);
    }
}
