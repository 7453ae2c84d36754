using System.Collections.Generic;

/// <summary>
/// Back-stack of the pages opened over the main menu; with none open the main menu is shown.
/// </summary>
public static class NavigatorMenu {
	public enum PAGINAS_NAV { MENU_PRINCIPAL, MENU_PLAY, MENU_PLAY_RANKING, MENU_SELECTMINIGAME, MENU_RANKING, MENU_SETTING, MENU_LOGROS, MENU_TIENDA, MENU_TIENDANOITEM, MENU_RETOS }

	private static Stack<PAGINAS_NAV> paginas = new Stack<PAGINAS_NAV>();

	public static void Reini () {
		paginas.Clear();
	}

	public static PAGINAS_NAV GetMenu () {
		if (paginas.Count == 0)
			return PAGINAS_NAV.MENU_PRINCIPAL;
		return paginas.Peek();
	}

	public static void NextMenu (PAGINAS_NAV pagina) {
		paginas.Push(pagina);
	}

	public static void BackMenu () {
		if (paginas.Count > 0)
			paginas.Pop();
	}
}
