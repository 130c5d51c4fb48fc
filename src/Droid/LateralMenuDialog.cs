/*
 * List adapter that supplies the side-menu rows. It has thirteen fixed entries, plus a polls entry
 * when the poll model reports a current poll. Titles and icon resources are kept in two parallel
 * lists filled in the same order, and GetView reads both at the same position. Each row reuses
 * convertView when one is given, otherwise inflates the item layout, then sets its text and icon.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using FlyMore_Drukkenguyon_Methode_Conferences.Droid;

namespace Zallabex.Droid
{
    public class LateralMenuDialog : BaseAdapter
    {

        /// <summary>
        /// Supplies the LayoutInflater used in GetView.
        /// </summary>
        Activity context;
        PollViewModel pollModel = new PollViewModel();

        List<string> menu = new System.Collections.Generic.List<string>();
        List<int> icons = new System.Collections.Generic.List<int>();

        public LateralMenuDialog(Activity _context)
        {
            context = _context;
            // Menu positions 0 to 12 are fixed; whoever handles the clicks depends on this order.
            menu.Add("Menú Principal");
            menu.Add("Perfil");
            menu.Add("Networking");
            menu.Add("Mapa de Ubicación");
            menu.Add("Evaluar");
            menu.Add("Programa");
            menu.Add("Aviso de Privacidad");
            menu.Add("Contacto");
            menu.Add("Ayuda");
            menu.Add("Términos y Condiciones");
            menu.Add("Galería");
            menu.Add("Check-in");
            menu.Add("Sitio Web");

            // Icons must be added in the same order as the titles above. Several drawables are
            // shared by more than one entry.
            icons.Add(Resource.Drawable.icon_inicio);
            icons.Add(Resource.Drawable.icon_perfil);
            icons.Add(Resource.Drawable.icon_contactos);
            icons.Add(Resource.Drawable.icon_ubicacion);
            icons.Add(Resource.Drawable.icon_evalua);
            icons.Add(Resource.Drawable.icon_programa);
            icons.Add(Resource.Drawable.icon_privacidad);
            icons.Add(Resource.Drawable.icon_contactos);
            icons.Add(Resource.Drawable.menu_about_icon);
            icons.Add(Resource.Drawable.icon_privacidad);
            icons.Add(Resource.Drawable.fotoIcon);
            icons.Add(Resource.Drawable.icon_ubicacion);
            icons.Add(Resource.Drawable.menu_about_icon);

            // The poll list is offered only while a poll is open, after the fixed positions.
            if (pollModel.getCurrentPoll())
            {
                menu.Add("Encuestas");
                icons.Add(Resource.Drawable.menu_quizz_icon);
            }
        }

        public override int Count
        {
            get
            {
                // Count comes from the titles. The icons list must be at least as long, or GetView
                // throws when it indexes icons.
                return menu.Count;
            }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            // No item object is exposed; callers identify a row by its position.
            return null;
        }

        public override long GetItemId(int position)
        {
            // The id is the position itself, so a click handler receiving it gets the menu index
            // (0 for "Menú Principal").
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // re-use an existing view, if one is available
            // otherwise create a new one
            View view = convertView;
            if (view == null)
                view = context.LayoutInflater.Inflate(Resource.Layout.activity_item_lateral, parent, false);

            var menuOption = this.menu[position];
            var txtTitle = view.FindViewById<TextView>(Resource.Id.textItem);

            txtTitle.Text = menuOption;
            var icon = icons[position];
            var image = view.FindViewById<ImageView>(Resource.Id.iconView);
            image.SetImageResource(icon);

            return view;
        }
    }
}
