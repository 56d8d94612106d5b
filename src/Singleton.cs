 /*
  * Gives each type T one shared instance, created by a static field initializer and returned by
  * Instance; reference types get new T() and value types their default value.
  */
 using UnityEngine;
 
 public class Singleton<T> where T:new()
 {
     protected Singleton ()
     {
     }
 
     private static T instance = default(T) == null ? new T() : default(T);
     public static T Instance
     {
         get
         {
             return instance;
         }
     }
     
 }
