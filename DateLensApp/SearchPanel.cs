/*
 * Abstract search bar panel with a label, a text box, a Go button and an X button overlaid on the
 * text box's right end, laid out again on every resize. Enter or Go runs GoSearch, which tries
 * successively different selections on the DateLensControl and then raises Interaction. Escape is
 * passed to the control's OnEscape, and X calls ToggleSearchPanel, which subclasses supply.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DateLensApp
{
	public abstract class SearchPanel : System.Windows.Forms.Panel
	{
        public event DateLensControl.InteractionEventHandler Interaction;

        #region Form-related variables

        Label searchLabel;
        protected TextBox searchBox;
        Button goButton;
        Button xButton;
        DateLensControl dateLensControl;

        #endregion

        #region Form-related methods

        public SearchPanel(DateLensControl dateLensControl)
        {
            this.BackColor = SystemColors.Control;
            this.dateLensControl = dateLensControl;

            searchLabel = new Label();
            searchLabel.Font = PlatformConstants.SEARCH_LABEL_FONT;
            searchLabel.Width = PlatformConstants.SEARCH_LABEL_WIDTH;
            searchLabel.Height = PlatformConstants.PANEL_COMP_HEIGHT;
            searchLabel.TextAlign = ContentAlignment.MiddleRight;
            searchLabel.Text = "Search: ";
            this.Controls.Add(searchLabel);

            searchBox = new TextBox();
            searchBox.Font = PlatformConstants.SEARCH_BOX_FONT;
            searchBox.Height = PlatformConstants.PANEL_COMP_HEIGHT;
            this.Controls.Add(searchBox);

            goButton = new Button();
            goButton.Font = PlatformConstants.GO_BUTTON_FONT;
            goButton.Text = "Go";
            goButton.Height = PlatformConstants.PANEL_COMP_HEIGHT;
            goButton.Width = PlatformConstants.GO_BUTTON_WIDTH;
            this.Controls.Add(goButton);

            xButton = new Button();
            xButton.Font = PlatformConstants.X_BUTTON_FONT;
            xButton.Text = "X";
            // The X button is slightly smaller than Go so it fits inside the text box it overlaps.
            xButton.Height = PlatformConstants.PANEL_COMP_HEIGHT - 4;
            xButton.Width = PlatformConstants.GO_BUTTON_WIDTH - 8;
            xButton.Click += new EventHandler(xButton_Click);
            this.Controls.Add(xButton);

            this.Resize += new EventHandler(resizeEventHandler);
            this.GotFocus += new EventHandler(focusEventHandler);
            searchBox.KeyDown += new KeyEventHandler(searchBoxKeyHandler);
            goButton.Click += new EventHandler(goButtonClickHandler);

            // The X button was added after the text box, so without this it would be drawn behind
            // the text box it overlaps.
            xButton.BringToFront();
        }

        private void xButton_Click(object sender, EventArgs e)
        {
            this.ToggleSearchPanel();
        }

        public abstract void ToggleSearchPanel();


        public string SearchText
        {
            get
            {
                return searchBox.Text;
            }
            set
            {
                searchBox.Text = value;
            }
        }

        public void resizeEventHandler(object sender, EventArgs e)
        {

            // The text box takes whatever width the label, the Go button and three paddings leave.
            int SEARCH_BOX_WIDTH = this.ClientSize.Width -
                                      PlatformConstants.SEARCH_LABEL_WIDTH -
                                      PlatformConstants.GO_BUTTON_WIDTH -
                                      PlatformConstants.PADDING * 3;

            searchBox.Width = SEARCH_BOX_WIDTH;
            // The label is nudged two pixels below true centre.
            searchLabel.Location = new Point(0, (this.ClientSize.Height - this.searchLabel.Height) / 2 + 2);
            searchBox.Location = new Point(PlatformConstants.SEARCH_LABEL_WIDTH + PlatformConstants.PADDING,
                (ClientSize.Height - searchBox.Height) / 2);


            // Places X two pixels inside the text box's right and top edges; this depends on the
            // text box having been sized and placed just above.
            this.xButton.Location = new Point(searchBox.Right - (xButton.Width + 2), searchBox.Top + 2);

            this.goButton.Location = new Point(
                PlatformConstants.SEARCH_LABEL_WIDTH + searchBox.Width + 2 * PlatformConstants.PADDING,
                (ClientSize.Height - goButton.Height) / 2);
        }

        public void focusEventHandler(object sender, EventArgs e)
        {
            searchBox.Focus();
        }

        #endregion

        #region Search stuff

        private void goButtonClickHandler (object sender, EventArgs e)
        {
            GoSearch();
        }

        public void GoSearch ()
        {
            // First tries the trimmed text as one string. If that fails, it tries the
            // space-separated words with true and then with false, and the last result is ignored.
            bool success = dateLensControl.Select(searchBox.Text.Trim(), true, DateLensControl.ExpandType.ExpandWhenNoneVisible);

            if (!success)
            {
                success = dateLensControl.Select
                    (
                    searchBox.Text.Trim().Split(new char[]{' '}, StringSplitOptions.RemoveEmptyEntries),
                    true,
                    DateLensControl.ExpandType.ExpandWhenNoneVisible
                    );

                if (!success)
                {
                    dateLensControl.Select(
                        searchBox.Text.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries),
                        false,
                        DateLensControl.ExpandType.ExpandWhenNoneVisible
                        );
                }
            }

            // Interaction is raised whether or not any selection succeeded, and it carries the
            // untrimmed text.
            this.OnInteraction(this, new InteractionEventArgs(InteractionEventArgs.InteractionType.Search,
                searchBox.Text));
        }

        private void searchBoxKeyHandler(object sender, KeyEventArgs e)
        {
            // KeyData must equal the key exactly, so Escape or Enter pressed with a modifier falls
            // through.
            if (e.KeyData == Keys.Escape)
            {
                dateLensControl.OnEscape(sender, e);
                e.Handled = true;
                return;
            }

            if (e.KeyData != Keys.Enter) return;

            GoSearch();

            e.Handled = true;
        }

        protected void OnInteraction(object sender, InteractionEventArgs e)
        {
            // The event is null while nothing is subscribed.
            if (this.Interaction != null)
            {
                this.Interaction(sender, e);
            }
        }
        #endregion
    }
}
