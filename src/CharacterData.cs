/*
 * Describes a playable boyfriend: his look, currency, starting money, shop, passive, work
 * mini-games and starter deck. RunState reads these when a run begins.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LoversQuarrel
{
	[CreateAssetMenu(menuName = "Милые бранятся/Персонаж (парень)", fileName = "Character")]
	public class CharacterData : ScriptableObject
	{
		public string id;
		public string displayName;
		[TextArea(2, 4)] public string description;
		public Sprite portrait;
		[Tooltip("Начало имён файлов со слоями персонажа: chef → chef_pose_stand, chef_face_calm")]
		public string artKey;
		[Min(0)] public int startMoney;
		/// <summary>
		/// When this is a ChefShopData, RunState brings home ingredients from its recipes after
		/// each work shift.
		/// </summary>
		public ShopData shop;
		public PassiveData passive;
		[Tooltip("Что он умеет — по строке, начинается со значка. Показывается на выборе героя и в его досье")]
		public List<string> perks = new List<string>();

		[Header("Вид")]
		public string emoji = "🙂";
		public Color color = Color.gray;

		[Header("Валюта")]
		public string currencyName = "Деньги";
		public string currencyIcon = "💰";

		[Header("День")]
		[Tooltip("Мини-игры работы. Каждый день выпадает случайная")]
		public List<WorkGameData> works = new List<WorkGameData>();

		[Header("Бой")]
		public List<CardData> starterDeck = new List<CardData>();
	}
}
