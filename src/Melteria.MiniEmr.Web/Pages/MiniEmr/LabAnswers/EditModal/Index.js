// Lab-answers dialog: renders labAnswersData's questions from the view's templates, fills saved answers
// else prefilled values, shows the modal, and on Save posts the answers for the order service.
(function () {
    var data = window.labAnswersData;
    var $modal = $('#labAnswersEditModal');
    // Question types: 0 text, 1 single choice, 2 multiple choice, 3 boolean, 4 rating.
    var templates = ['Text', 'Choice', 'Choice', 'Boolean', 'Rating'];

    function fromTemplate(name) {
        return $(document.getElementById('labAnswer' + name + 'Template').content.firstElementChild.cloneNode(true));
    }

    function readValue($question, question) {
        if (question.type === 0) return $question.find('.lab-answer-input').val().trim();
        if (question.type === 4) return $question.find('.lab-answer-rating').val();
        return $question.find('input:checked').map(function () { return this.value; }).get().join(',');
    }

    $('#labAnswersEmpty').toggleClass('d-none', data.questions.length > 0);
    data.questions.forEach(function (question, index) {
        var value = data.answers[question.name] ?? question.prefilledValue ?? '';
        var $question = fromTemplate(templates[question.type]).data('question', question);
        $question.find('.lab-answer-title-text').text(question.title);
        $question.find('.lab-answer-title').toggleClass('required', question.isRequired);
        $question.find('.lab-answer-chronic').toggleClass('d-none', !question.isChronic);
        if (question.type === 0) $question.find('.lab-answer-input').val(value);
        var $rating = $question.find('.lab-answer-rating').append('<option value=""></option>');
        question.choices.forEach(function (choice, choiceIndex) {
            if (question.type === 4) return $rating.append($('<option>').val(choice.value).text(choice.label));
            var id = 'labAnswer' + index + '_' + choiceIndex;
            var $option = fromTemplate(question.type === 2 ? 'CheckboxOption' : 'RadioOption');
            $option.find('input').attr({ id: id, name: 'labAnswer' + index, value: choice.value })
                .prop('checked', value.split(',').indexOf(choice.value) >= 0);
            $option.find('.lab-answer-option-label').attr('for', id).text(choice.label);
            $question.find('.lab-answer-choices').append($option);
        });
        $rating.val(value);
        $('#labAnswersList').append($question);
    });

    $('#labAnswersSave').on('click', function () {
        var answers = {}, valid = true;
        $('#labAnswersList .lab-answer-question').each(function () {
            var question = $(this).data('question'), value = readValue($(this), question);
            var missing = question.isRequired && !value;
            $(this).find('input, select').toggleClass('is-invalid', missing);
            valid = valid && !missing;
            if (value) answers[question.name] = value;
        });
        if (!valid) return;
        $.ajax({
            url: '/MiniEmr/LabAnswers/EditModal?' + $.param({ orderServiceId: data.orderServiceId, patientId: data.patientId }),
            type: 'POST',
            contentType: 'application/json',
            data: JSON.stringify(answers),
            headers: { RequestVerificationToken: $modal.find('input[name="__RequestVerificationToken"]').val() }
        }).done(function () { bootstrap.Modal.getInstance($modal[0]).hide(); });
    });

    bootstrap.Modal.getOrCreateInstance($modal[0]).show();
})();
