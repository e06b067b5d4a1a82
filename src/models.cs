/*
 * Declares plain data classes with no methods or logic. Each member is a public string
 * auto-property that stays null until assigned. Two login classes share the same seven ws_ fields,
 * one adding ws_ws_adi. The get_ws_sorgu_model classes carry numbered veri fields, and the number
 * in each class name equals its field count: 1 through 9, and 19.
 */
namespace ws_otomat_uygulama
{
	/// <summary>
	/// Holds seven string values, and no validation or conversion is done here, so an empty or null
	/// value is kept exactly as set.
	/// </summary>
	public class get_ws_login_model
	{
		public string ws_adi { get; set; }
		public string ws_soyadi { get; set; }
		public string ws_p_id { get; set; }
		public string ws_y_id { get; set; }
		public string ws_bilgi_adi { get; set; }
		public string ws_gonder_update { get; set; }
		public string ws_c_grup_id { get; set; }

	}

	/// <summary>
	/// Same seven properties as get_ws_login_model, plus ws_ws_adi declared first. The two types
	/// are not related by inheritance, so one cannot be passed where the other is expected, and
	/// values must be copied property by property.
	/// </summary>
	public class get_ws_login_model1
	{
		public string ws_ws_adi { get; set; }
		public string ws_adi { get; set; }
		public string ws_soyadi { get; set; }
		public string ws_p_id { get; set; }
		public string ws_y_id { get; set; }
		public string ws_bilgi_adi { get; set; }
		public string ws_gonder_update { get; set; }
		public string ws_c_grup_id { get; set; }

	}

	/// <summary>
	/// Single-value holder. Each sorgu model below adds veri fields with the same names and order,
	/// so veri1, veri2 and so on line up across sizes.
	/// </summary>
	public class get_ws_sorgu_model1
	{
		public string veri1 { get; set; }
	}

	public class get_ws_sorgu_model2
	{
		public string veri1 { get; set; }
		public string veri2 { get; set; }
	}

	public class get_ws_sorgu_model3
	{
		public string veri1 { get; set; }
		public string veri2 { get; set; }
		public string veri3 { get; set; }
	}

	public class get_ws_sorgu_model4
	{
		public string veri1 { get; set; }
		public string veri2 { get; set; }
		public string veri3 { get; set; }
		public string veri4 { get; set; }
	}

	public class get_ws_sorgu_model5
	{
		public string veri1 { get; set; }
		public string veri2 { get; set; }
		public string veri3 { get; set; }
		public string veri4 { get; set; }
		public string veri5 { get; set; }
	}

	public class get_ws_sorgu_model6
	{
		public string veri1 { get; set; }
		public string veri2 { get; set; }
		public string veri3 { get; set; }
		public string veri4 { get; set; }
		public string veri5 { get; set; }
		public string veri6 { get; set; }
	}

	public class get_ws_sorgu_model7
	{
		public string veri1 { get; set; }
		public string veri2 { get; set; }
		public string veri3 { get; set; }
		public string veri4 { get; set; }
		public string veri5 { get; set; }
		public string veri6 { get; set; }
		public string veri7 { get; set; }
	}

	public class get_ws_sorgu_model8
	{
		public string veri1 { get; set; }
		public string veri2 { get; set; }
		public string veri3 { get; set; }
		public string veri4 { get; set; }
		public string veri5 { get; set; }
		public string veri6 { get; set; }
		public string veri7 { get; set; }
		public string veri8 { get; set; }
	}

	/// <summary>
	/// Holds nineteen fields, veri1 through veri19, and is declared before get_ws_sorgu_model9.
	/// </summary>
	public class get_ws_sorgu_model19
	{
		public string veri1 { get; set; }
		public string veri2 { get; set; }
		public string veri3 { get; set; }
		public string veri4 { get; set; }
		public string veri5 { get; set; }
		public string veri6 { get; set; }
		public string veri7 { get; set; }
		public string veri8 { get; set; }
		public string veri9 { get; set; }
		public string veri10 { get; set; }
		public string veri11 { get; set; }
		public string veri12 { get; set; }
		public string veri13 { get; set; }
		public string veri14 { get; set; }
		public string veri15 { get; set; }
		public string veri16 { get; set; }
		public string veri17 { get; set; }
		public string veri18 { get; set; }
		public string veri19 { get; set; }
	}

	/// <summary>
	/// Nine fields, veri1 through veri9, matching the first nine of get_ws_sorgu_model19, though
	/// neither type derives from the other.
	/// </summary>
	public class get_ws_sorgu_model9
	{
		public string veri1 { get; set; }
		public string veri2 { get; set; }
		public string veri3 { get; set; }
		public string veri4 { get; set; }
		public string veri5 { get; set; }
		public string veri6 { get; set; }
		public string veri7 { get; set; }
		public string veri8 { get; set; }
		public string veri9 { get; set; }


	}

}
