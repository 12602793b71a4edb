/*
 * Keeps modifiers as a singly linked chain behind a head DefaultAttribute, whose methods act on
 * the nodes after it. Insert appends at the tail and marks a node in use, while Remove,
 * RemoveByCollision and Update unlink nodes and clear that flag. Update is called on the head and
 * steps each timed node, dropping it once its possibly tenacity-scaled time runs out. AttrData
 * holds the same settings plus typed values in serializable form.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class AttrData {
	public Controller.AttrType attrType;
	public int calcType;
	
	public bool bValue;
	public int nValue;
	public float fValue;
	
	public bool permanence;
	public float time;
	
	public bool applyTenacity;
	public string attrName;

	public bool removeWhenCollision;

	public AttrData() {
		attrType = Controller.AttrType.CurrentMoveSpeed;
		calcType = 5;
		bValue = true;
		nValue = 0;
		fValue = 0f;
		permanence = true;
		time = 0f;
		applyTenacity = true;
		attrName = string.Empty;
		removeWhenCollision = false;
	}

	public AttrData(AttrData _src) {
		attrType = _src.attrType;
		calcType = _src.calcType;
		
		bValue = _src.bValue;
		nValue = _src.nValue;
		fValue = _src.fValue;
		
		permanence = _src.permanence;
		time = _src.time;
		
		applyTenacity = _src.applyTenacity;
		attrName = _src.attrName;

		removeWhenCollision = _src.removeWhenCollision;
	}
}

public class DefaultAttribute {
	public string attrName = string.Empty;

	public int priority = 0;

	public float time;
	public bool permanence;
	public bool applyTenacity;
	public bool removeWhenCollision;
	
	/// <summary>
	/// nextTime holds the last deadline this node computed for its successor during Update.
	/// </summary>
	private float curTime;
	private float nextTime;

	/// <summary>
	/// prevTime is curTime before the latest step, so time - prevTime is the remaining time read by
	/// GetRecursiveRemainTime.
	/// </summary>
	public float prevTime;
	
	public bool use;

	public DefaultAttribute next {
		get;
		protected set;
	}

	protected virtual string BuildDebugText() {
		string str = "[" + GetType().ToString() + "] curTime; " + curTime
			+ ", time: " + time + ", nextTime: " + nextTime + ", applyTenacity: " + applyTenacity + ", permanence: " + permanence;
		
		return str;
	}

	public override string ToString () {
		string str = BuildDebugText() + " ";
		return next != null ? str + next.ToString() : str;
	}

	public bool GetBoolValue(bool _value) {
		// Only this node and its immediate successor are applied, successor first; nodes further
		// along are not consulted.
		return next != null ? _CalcBool(next._CalcBool(_value)) : _CalcBool(_value);
	}
	
	public int GetIntValue(int _value) {
		return next != null ? _CalcInt(next._CalcInt(_value)) : _CalcInt(_value);
	}
	
	public float GetFloatValue(float _value, float _tenacityRate) {
		return next != null ? _CalcFloat(next._CalcFloat(_value, _tenacityRate), 1f) : _CalcFloat(_value, _tenacityRate);
	}

	public void Reset() {
		curTime = 0f;
		prevTime = time;

		// Detaches the whole tail, and the detached nodes keep their use flag.
		next = null;
	}

	public void ResetTimer() {
		curTime = 0f;
		prevTime = time;
		if(next != null) {
			next.ResetTimer();
		}
	}

	/// <summary>
	/// Runs the timer out, so the next Update takes the modifier off the chain.
	/// </summary>
	public void EndTimer() {
		curTime = time;
	}

	public virtual bool _CalcBool(bool _value) {
		return _value;
	}

	public virtual int _CalcInt(int _value) {
		return _value;
	}
	
	public virtual float _CalcFloat(float _value, float _tenacityRate = 1f) {
		return _value * (applyTenacity ? _tenacityRate : 1f);
	}

	public void Insert(DefaultAttribute attr) {
		// Checked at every node along the walk, so an attr already linked anywhere after the head
		// is not appended twice; a null attr reaching the tail also returns here.
		if(object.ReferenceEquals(next, attr)) {
			Debug.LogWarning("Loop!!!!!!!!!!! next: " + (next != null ? next.GetType().ToString() : "nil") + ", attr: " + (attr != null ? attr.GetType().ToString() : "nil"));
			return;
		}
		if(next != null) {
			next.Insert(attr);
		}
		else {
			next = attr;
			next.use = true;
		}
	}

	public void Remove(DefaultAttribute attr) {
		if(object.ReferenceEquals(next, attr)) {
			next.use = false;
			if(next != null && next.next != null ) {
				next = next.next;
			}
			else {
				next = null;
			}
		}
		else if(next != null) {
			next.Remove(attr);
		}
		else {
			Debug.LogWarning("Failed!!!!!!!!!");
		}
	}

	public bool RemoveByCollision(List<string> lstAttrName) {
		bool ret = false;
		if(next != null) {
			while(next != null && next.removeWhenCollision == true) {
				// Remove attribute from linked-list
				next.use = false;
				// After unlinking, the new next is checked again by this loop, so
				// consecutive removable modifiers are all removed.
				next = next.next;
				ret = true;
			}
			// The first surviving node continues the scan, and ret becomes true if anything was
			// removed at any depth.
			if(next != null) {
				if(next.RemoveByCollision(lstAttrName) == true) {
					ret = true;
				}
			}
		}

		return ret;
	}

	public int AccumAttrNum(string _attrName) {
		int accum = next != null ? next._AccumAttrNum(_attrName, 0) : 0;
		return accum;
	}
	
	protected int _AccumAttrNum(string _attrName, int num) {
		// The head's own name is never counted, because AccumAttrNum starts at next.
		if(string.Compare(this.attrName, _attrName) == 0) {
			num += 1;
		}

		return next != null ? next._AccumAttrNum(_attrName, num) : num;
	}

	public bool IsUsing() {
		return use == true ? true : next != null ? next.IsUsing() : false;
	}

	public void Update(float _tenacityRate = 1f) {
		// Nodes whose time is near zero are never stepped or expired here, so permanent ones stay.
		if(next != null
		   && next.time > float.Epsilon) {

			// Example: time 1, applyTenacity and rate 0.5 give nextTime 0.5; after 25 steps
			// curTime is about 0.5000025, so the 26th call removes the node.
			nextTime = next.time * (next.applyTenacity ? _tenacityRate : 1f);
			if(next.curTime >= nextTime) {
				next.curTime = next.time;
				next.prevTime = next.time;
				next.use = false;
				// The node that moves up is not stepped on this call, since the recursion below
				// times its successor instead.
				next = next.next != null ? next.next : null;
			}
			else {
				next.prevTime = next.curTime;
				// The step is fixed per call and does not depend on frame time.
				next.curTime += 0.0200001f;
			}
		}
		if(next != null) {
			next.Update(_tenacityRate);
		}
	}

	public float GetRecursiveRemainTime() {
		float maxTime = 0f;
		for(DefaultAttribute attr = this; attr != null; attr = attr.next) {
			if(attr.time > float.Epsilon) {
				// The head itself is included, permanent nodes are skipped, and an empty chain
				// yields 0.
				maxTime = Mathf.Max(maxTime, attr.time - attr.prevTime);
			}
		}

		return maxTime;
	}
}

[System.Serializable]
public class ExpAttribute : DefaultAttribute {
	public bool bValue;
	public int nValue;
	public float fValue;

	protected override string BuildDebugText() {
		string str = base.BuildDebugText();
		str += ", bValue: " + bValue + ", nValue: " + nValue + ", fValue: " + fValue;

		return str;
	}
}
