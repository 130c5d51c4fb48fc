/*
 * Feeds an expandable list of speakers grouped into sections, from a SpeakerViewModel that must be
 * assigned to model before the list is shown. Each section header shows the group key at that
 * position. Each row shows a speaker's name, company and position, plus a round photo loaded from
 * a URL or a default avatar. Group and child ids are their positions and GetChild and GetGroup
 * return null, so the list works from positions alone.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using Zallabex;
using FFImageLoading;

using System;
using System.Linq;

namespace Zallabex.Droid
{
    public class SpeakerViewControllerDroid : BaseExpandableListAdapter
    {

        private readonly Activity Context;

        /// <summary>
        /// Read without a null check by every count and view method.
        /// </summary>
        public SpeakerViewModel model;//ViewModel

        public SpeakerViewControllerDroid(Activity newContext)
        {

            this.Context = newContext;
        }

        public override int GroupCount //Cuantas secciones
        {
            get { return this.model.speakerGroups.Count; }
        }

        public override bool HasStableIds
        {
            get { return true; }
        }

        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            return null;
        }

        public override long GetChildId(int groupPosition, int childPosition)
        {
            return childPosition;

        }

        public override int GetChildrenCount(int groupPosition)
        {//Cuantas filas por Seccion

            // Uses the same getGroupAtSection lookup as GetChildView, so counts and rows agree for
            // a given group.
            return this.model.getGroupAtSection(groupPosition).Count;

        }

        public override View GetChildView(int groupPosition, int childPosition, 
                                          bool isLastChild, View convertView, ViewGroup parent)
        {

            var view = convertView; // re-use an existing view, if one is available
            // Every label and the photo are set on each bind, so a recycled row does not keep an
            // earlier speaker's data in view.
            var speakerRow = model.getGroupAtSection(groupPosition)[childPosition];

            if (view == null) //Design
            {
                   view = Context.LayoutInflater.Inflate(Resource.Layout.Speaker_Cell, null);
            }

            var lblName = view.FindViewById<TextView>(Resource.Id.speaker_row_name_Label);
            var lblCompany = view.FindViewById<TextView>(Resource.Id.speaker_row_subtitle1_Label);
            var lblPosition = view.FindViewById<TextView>(Resource.Id.speaker_row_subtitle2_Label);

            var imgPhoto =  view.FindViewById<FFImageLoading.Views.ImageViewAsync>(Resource.Id.speaker_photo_ImageView);

            lblCompany.SetTextColor(Zallabex.Colors.mainColor());
            //Datos
            lblName.Text = speakerRow.name; //Title = nombre de cada row
            // The company label shows only when the sector name is neither empty nor null.
            if (speakerRow.getSectorName() != "" && speakerRow.getSectorName() != null)
            {
                lblCompany.Visibility = ViewStates.Visible;
                lblCompany.Text = speakerRow.company;
            }
            else
            {
                lblCompany.Visibility = ViewStates.Gone;
            }

            lblPosition.Text = speakerRow.position;

            // Imagen---------------
            string photoURL = CTKernel.imageStringURL(speakerRow.image_name);

            if (!string.IsNullOrEmpty(photoURL))
            {
                // Loads asynchronously, crops to a circle and retries up to 3 times, 200 ms apart.
                ImageService.Instance.LoadUrl(photoURL)
                 .Transform(new FFImageLoading.Transformations.CircleTransformation()).Retry(3, 200).Into(imgPhoto);
            }
            else
            {
                imgPhoto.SetImageResource(Resource.Drawable.avatar);
            }
            return view;
        }

        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            return null;
        }

        public override long GetGroupId(int groupPosition)
        {
            return groupPosition;
        }

        public override View GetGroupView(int groupPosition, 
                                          bool isExpanded, View convertView, ViewGroup parent)
        {

            View view = convertView;

            if (view == null)
                view = Context.LayoutInflater.Inflate(Resource.Layout.Speaker_Section, null);

            var heading = view.FindViewById<TextView>(Resource.Id.speaker_header_TextView);
            // Takes the key at groupPosition in dictionary order; for example, with keys A, B and
            // C, group 1 is headed B.
            heading.Text = model.speakerGroups.Keys.ToArray<string>()[groupPosition];

            var headerLayout = view.FindViewById<LinearLayout>(Resource.Id.speaker_header_LinearLayout);
            headerLayout.SetBackgroundColor(Zallabex.Colors.mainColor());

            return view;
        }

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {//Evento de la fila
            // Every row can be tapped, so the list's child click events fire for all rows.
            return true;
        }
    }
}
