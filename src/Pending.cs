/*
 * Queues method calls by name under a string key and later replays them on a given object through
 * reflection. Add appends a method name and its arguments to the key's list, creating the list on
 * first use. Call invokes every queued entry in insertion order, CallLast invokes only the newest,
 * and both then remove the key so its queue can be replayed once. The queue is one static
 * dictionary shared by all callers.
 */
using System.Collections.Generic;
using System.Reflection;

public class Pending {
    /****************************************************************************************
    - Public
    ****************************************************************************************/
    public Pending() {}

    public static void Add(string key,string func,params object[] args) {
        GetOrNew(key).Add(new Data(){func=func,args=args});
    }

    public static void Call(string key,object obj) {
        List<Data> list = Get(key);
        if(list==null) return;

        // The key is removed only after the loop finishes, so if an invoked method throws, the key
        // and its list stay in the dictionary.
        for(int i = 0; i < list.Count; i++) Exe(obj,list[i]);
        _Data.Remove(key);
    }

    public static void CallLast(string key,object obj) {
        List<Data> list = Get(key);
        if(list==null) return;

        // Earlier entries are discarded without running; e.g. three Adds under one key followed by
        // CallLast run only the third.
        if(list.Count>0) Exe(obj,list[list.Count-1]);
        _Data.Remove(key);
    }

    /****************************************************************************************
    - Protected
    ****************************************************************************************/

    /****************************************************************************************
    - Private
    ****************************************************************************************/    
    class Data {
        public string func;
        public object[] args;
    }

    private static Dictionary<string,List<Data>> _Data = new Dictionary<string,List<Data>>();

    private static List<Data> Get(string key) {
        List<Data> data = null;
        if(_Data.TryGetValue(key,out data)) return data;
        return null;
    }

    private static List<Data> GetOrNew(string key) {
        List<Data> data = null;
        if(_Data.TryGetValue(key,out data)) return data;

        data = new List<Data>();
        _Data.Add(key,data);
        return data;
    }

    private static void Exe(object obj,Data data) {
        // GetMethod searches only public methods of that name on the runtime type of obj, not on a
        // declared base type.
        MethodInfo method = obj.GetType().GetMethod(data.func);
        method.Invoke(obj,data.args);
    }
}
