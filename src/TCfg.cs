/// <summary>
/// Holds global tuning settings loaded as a TData record, with one typed property per column so
/// that SetData can fill each property by name from its row; ToString lists every public property
/// as name=value pairs.
/// </summary>
public class TCfg : Com.Data.TData
{
    public float syncSnakePosTime { get; set; }
    public float reqSnakeTurnTime { get; set; }
    public float reqSnakeMoveTime { get; set; }
    public int netTryConnectTime { get; set; }

    public int stickMoveRadius { get; set; }
    public int isOpenFps { get; set; }
    public float snakeMoveSpeed { get; set; }
    public float snakeSlowMoveSpeed { get; set; }
    public float lightMoveSpeed { get; set; }
    public float cameraDistance { get; set; }
    public float cameraMaxDistance { get; set; }
    public float cameraRotationX { get; set; }
    public float cameraRotationY { get; set; }
    public float modelScale { get; set; }
    public float stickAlpha { get; set; }
    public float turnMinAngle { get; set; }
    public float turnMaxAngle { get; set; }
    public float snakeScaleMax { get; set; }
    public float snakeScaleConstC { get; set; }
    public float snakeCameraConstP { get; set; }
    public uint snakeSpeedUpTime { get; set; }
    public float snakeSpeedUpRate { get; set; }
    public float snakeEatMinTime { get; set; }
    public float snakeDeadMissTime { get; set; }
    public float smallLightScale { get; set; }
    public float bigLightScale { get; set; }
    public float smallLightRadius { get; set; }
    public float bigLightRadius { get; set; }
    public int realTimeRankNum { get; set; }
    public int defaultSnakeId { get; set; }
    public bool ingoreWallCollider { get; set; }
    public float noticeSpeed { get; set; }
    public float flowMsgTime { get; set; }
    public string qq { get; set; }
    public string qqUrl { get; set; }

    public override string ToString()
    {
        // GetProperties also returns the inherited id, name and desc, so they appear in the
        // output; reflection does not guarantee the order.
        System.Reflection.PropertyInfo[] props = typeof(TCfg).GetProperties();
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        sb.AppendFormat("TCfg:");
        foreach(var prop in props)
        {
            // Each pair ends in a comma, so the string ends with one; a null string property
            // prints as empty, as in qq=,.
            sb.AppendFormat("{0}={1},",prop.Name,prop.GetValue(this,null));
        }
        return sb.ToString();
    }
}
