// Stand-in for the app store's purchase API (AppStore.Store): it answers unpaid. Only a test's own
// SetPaidForTest / SetOwnedForTest call makes a purchase succeed or a restore find something.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AppStore
{
    public static class Store
    {
        private static readonly HashSet<string> paidForTest = new HashSet<string>();
        private static readonly HashSet<string> ownedForTest = new HashSet<string>();

        // Fixed price texts of the stand-in.
        public static string GetPrice(string productId)
        {
            switch (productId)
            {
                case "catcafe_set_1_formal":
                    return "NT$150";
                case "remove_ads_formal":
                    return "NT$90";
                case "no_boss_formal":
                case "three_customer":
                    return "NT$60";
                default:
                    return "NT$30";
            }
        }

        // Calls back false unless a test paid for this product (one purchase per SetPaidForTest).
        public static void Purchase(string productId, Action<bool> onResult)
        {
            bool paid = paidForTest.Remove(productId);
            Engine.Print("[store] purchase " + productId + (paid ? " paid" : " failed"));
            onResult(paid);
        }

        // Calls back with the products a test marked owned, else an empty list.
        public static void Restore(Action<string[]> onResult)
        {
            var owned = new string[ownedForTest.Count];
            ownedForTest.CopyTo(owned);
            Engine.Print("[store] restore " + owned.Length);
            onResult(owned);
        }

        #region For tests only
        public static void SetPaidForTest(string productId)
        {
            paidForTest.Add(productId);
        }

        public static void SetOwnedForTest(string productId)
        {
            ownedForTest.Add(productId);
        }

        public static void ClearForTest()
        {
            paidForTest.Clear();
            ownedForTest.Clear();
        }
        #endregion
    }
}
