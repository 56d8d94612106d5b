/*
 * Holds one queued movement point for a ball: the position to move to plus the reported position,
 * facings, mode and speed, all passed unchanged to the controller.
 */
using System;
using UnityEngine;
using Com.Net;
using Com.Data;

namespace Com.Core
{
    class EntityMoveInfo
    {
        public Vector2 target;
        public Vector2 currPos;
        public Int32 currFace;
        public Int32 destFace;
        public MOVE_MODE usMode;
        public float speed;

        public EntityMoveInfo(Vector2 _target, Vector2 _curPos, Int32 _currFace, Int32 _destFace, MOVE_MODE _usMode, float _speed)
        {
            target = _target;
            currPos = _curPos;
            currFace = _currFace;
            destFace = _destFace;
            usMode = _usMode;
            speed = _speed;
        }
    }
}
