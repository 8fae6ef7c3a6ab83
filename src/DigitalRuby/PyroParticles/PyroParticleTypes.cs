/*
 * Declares collision callback delegates for projectile and meteor-swarm scripts and a
 * collision-handler interface. It also declares serializable minimum/maximum pairs of floats and
 * integers, so Unity can store them with a component.
 */
using System;
using UnityEngine;

namespace DigitalRuby.PyroParticles
{
    public delegate void FireProjectileCollisionDelegate(FireProjectileScript script, Vector3 pos);

    public interface ICollisionHandler
    {
        void HandleCollision(GameObject obj, Collision c);
    }

    public delegate void MeteorSwarmCollisionDelegate(MeteorSwarmScript script, GameObject meteor);

    [Serializable]
    public struct RangeOfFloats
    {
        /// <summary>
        /// Nothing here requires Minimum to be at most Maximum.
        /// </summary>
        public float Minimum;
        public float Maximum;
    }

    [Serializable]
    public struct RangeOfIntegers
    {
        public int Minimum;
        public int Maximum;
    }
}
