/*
 * Plain, serializable damage record: amount, knockback force, interrupt and block flags, a damage
 * type, and the object that sent it.
 */
using System;
using UnityEngine;

[Serializable]
public class Damage{
	public float amount;
	public Vector3 force;
	public bool interupt;
	public bool blockable;
	public Type type;
	[HideInInspector]
	public GameObject sender;
	
	public Damage(float amount, Vector3 force, bool interupt, bool blockable, Type type){
		this.amount = amount;
		this.force = force;
		this.interupt = interupt;
		this.type = type;
		this.blockable = blockable;
	}
	
	/// <summary>
	/// Each read builds a new Damage with the same values; sender is set separately because the
	/// constructor does not take it.
	/// </summary>
	public Damage copy{
		get{
			return new Damage(amount, force, interupt, blockable, type){
				sender = sender
			};
		}
	}
	
	public enum Type{ 
		Other, 
		Electric,
	}
}
