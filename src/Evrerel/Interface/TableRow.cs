/*
 * Lays out one table row as a left and a right text cell, each with its own background. The owning
 * list sets the row width first, which splits it between the cells by leftRatio, then sets the
 * texts, then reads Height to place the row.
 */
using Evrerel.Interface;
using UnityEngine;
 
namespace Evrerel.Interface {
public class TableRow : Control {
        SpriteText left, right;

        Sprite9 leftBack, rightBack;

        Control leftPart, rightPart;

        public float leftRatio;

        public float rowDistance;

        public override void Awake() {
            base.Awake();
            leftPart = this.GetChild<Control>("LeftPart");
            left = leftPart.GetChild<SpriteText>("Left");

            rightPart = this.GetChild<Control>("RightPart");
            right = rightPart.GetChild<SpriteText>("Right");

            leftBack = leftPart.GetChild<Sprite9>("background");
            rightBack = rightPart.GetChild<Sprite9>("background");
        }

        public void SetExpectedWidth(float w) {
            // Splits the width by leftRatio: with w 300 and leftRatio 0.4, w1 is 120 and w2 is 180
            // if WholePixel leaves whole values unchanged. The left part's max border becomes 181
            // and the right part's min border 121. Each text then gets its cell width minus one
            // pixel and its own horizontal borders.
            var w1 = (int)WholePixel(leftRatio * w);
            var w2 = (int)WholePixel(w - w1);
            var pixel = 1;
            leftPart.BorderMax.x = w2 + pixel;
            rightPart.BorderMin.x = w1 + pixel;
            left.SetExpectedWidth(w1 - pixel - left.BorderMax.x - left.BorderMin.x);
            right.SetExpectedWidth(w2 - pixel - right.BorderMax.x - right.BorderMin.x);

        }

        public void SetTexts(string s1, string s2) {
            left.Text = s1;
            right.Text = s2;
        }

        public float Height {
            get {
                // Uses the taller of the two texts plus rowDistance, so a key or value that wraps
                // to more lines makes the whole row taller.
                return WholePixel(Mathf.Max(left.DesignSize.y, right.DesignSize.y) + rowDistance);
            }
        }

        public void Colorize(Color c) {
            leftBack.color = c;
            rightBack.color = c;

            // Style tags are applied again to the whole row after the backgrounds are recolored.
            UIUtils.ChangeStyleRecursively(transform, Styles.Instance.ColorByKey, Styles.Instance.FontSizeByKey);
        }
    }
}
